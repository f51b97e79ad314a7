#!/usr/bin/env python3
# Builds the game's data bundles from the item tables tools/items/*.json:
#   src/StreamingAssets/prefabs/config/config       item and compose config (binary, as TextAssets)
#   src/StreamingAssets/prefabs/map/map1..map6      the six places (items from "at" and "on")
#   src/StreamingAssets/prefabs/map/storagebox      the storage drawer (items from "storagebox")
#   src/StreamingAssets/prefabs/model/<model>       model prefabs described in a table's "models"
#   src/StreamingAssets/assets/effect/<name>        every effect a table names, when missing
#   src/StreamingAssets/StreamingAssets             the manifest: every bundle file on disk
# Run from anywhere:  python3 tools/make_config.py
# A table is {"items":[...], "compose":[[id1, id2, id3], ...], "storagebox":[[id, mapId, x, y], ...],
# "models":[...]}. An item row holds ItemData fields by name (left out: 0, false, no string, no array,
# colour [255,255,255], scale 1), plus "at":[[place, x, y], ...] (world position of the item's root)
# and "on":[[place, parentId, "front"|"ahead"|"behind"|"back", attachType], ...] (a child of the
# first instance of parentId in that place; attachType 1 Place, 2 PlacePoint or 5 Sit). A "models"
# entry {"name", "size":[w,h], "area":[x,y,w,h], "surfaces":[[name, x, y, w], ...], "point":[x,y],
# "dragEfc":[x,y]} makes a simple model prefab.
# The binary layout is the order of SceneModel.ParseItemConfig / ParseComposeConfig.
import base64
import glob
import json
import os
import struct
import sys

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
ITEMS_DIR = os.path.join(ROOT, "tools", "items")
ASSETS = os.path.join(ROOT, "src", "StreamingAssets")

PLACES = range(1, 7)
BORDER = 20.48
GROUND_Y = -2.4
# Ground boxes per place (layer 8): name (the _L/_R/_LR suffix keeps items inside those edges), x from, x to.
GROUNDS = {
    1: [("Floor_LR", 0.0, BORDER)],
    2: [("Floor_LR", 0.0, BORDER)],
    3: [("Floor_LR", 0.0, BORDER)],
    4: [("Road_LR", 0.0, BORDER)],
    5: [("Sand_L", 0.0, 10.24), ("Sea_R", 10.24, BORDER)],
    6: [("Floor_LR", 0.0, BORDER)],
}
GROUND_DEPTH = 0.05
FIXED_EFFECTS = ["efc_water_wave", "efc_water_fall", "efc_explode_1", "efc_blink_1"]
DEPTHS = ("front", "ahead", "behind", "back")
# BaseItem.AttachType values used by "on" entries.
ATTACH_PLACE, ATTACH_POINT, ATTACH_SIT = 1, 2, 5
COAT_HANGER_Y = -0.68  # BaseItem.COAT_HANGER_Y
SIT_Y_GAP = 0.852  # CharacterItem.SIT_Y_GAP

# ItemData fields in the order SceneModel.ParseItemConfig reads them.
FIELDS = [
    ("id", "i32"), ("type", "u8"), ("layer", "u8"), ("name", "str"), ("model", "str"),
    ("scale", "f32"), ("scriptType", "u8"), ("canEat", "bool"), ("canSit", "bool"),
    ("sitType", "u8"), ("lieType", "u8"), ("placeType", "i32"), ("placeAttachType", "i32"),
    ("placeSortType", "i32"), ("canPlaceTypes", "i32s"), ("placeAmount", "i32"),
    ("checkDirType", "u8"), ("canDrag", "bool"), ("dragX", "f32"), ("dragY", "f32"),
    ("dragAngle", "i32"), ("dragEfc", "str"), ("dragSound", "strs"), ("effect", "str"),
    ("clickSound", "strs"), ("quicklyClickSound", "strs"), ("canHold", "bool"),
    ("holdX", "f32"), ("holdY", "f32"), ("holdAngle", "i32"), ("holdFlip", "bool"),
    ("canPutHead", "bool"), ("putHeadX", "f32"), ("putHeadY", "f32"), ("putHeadAngle", "i32"),
    ("hideHair", "bool"), ("canPutFace", "bool"), ("putFaceX", "f32"), ("putFaceY", "f32"),
    ("putFaceAngle", "i32"), ("canPutBody", "bool"), ("putBodyX", "f32"), ("putBodyY", "f32"),
    ("putBodyAngle", "i32"), ("canDestroy", "bool"), ("headId", "i32"), ("hairId", "i32"),
    ("bodyId", "i32"), ("topsId", "i32"), ("topsIconId", "i32"), ("pantsId", "i32"),
    ("shoesId", "i32"), ("browId", "i32"), ("eyeId", "i32"), ("noseId", "i32"),
    ("mouthId", "i32"), ("featureId", "i32"), ("normalAngle", "i32"),
    ("parentAngleTyes", "i32s"), ("parentAngles", "i32s"), ("hairColor", "rgb"),
    ("bodyColor", "rgb"), ("color", "rgb"), ("scriptParams", "str"), ("createIds", "i32s"),
    ("createAmount", "i32"), ("changeId", "i32"), ("tyreId", "u8"), ("state", "i32"),
    ("canFlip", "bool"), ("canBurn", "bool"), ("forceStand", "bool"),
    ("collForceFront", "bool"), ("floatType", "u8"), ("floatWaterHeight", "f32"),
]
FIELD_KINDS = dict(FIELDS)
TABLE_KEYS = {"at", "on"}

warnings = []


def warn(msg):
    warnings.append(msg)
    print("warning: " + msg, file=sys.stderr)


def fail(msg):
    print("error: " + msg, file=sys.stderr)
    sys.exit(1)


def dump(obj):
    return json.dumps(obj, separators=(",", ":"), sort_keys=False, ensure_ascii=False)


def write_file(rel, text):
    path = os.path.join(ASSETS, rel)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "w", encoding="utf-8", newline="\n") as f:
        f.write(text + "\n")


def r4(v):
    v = round(v, 4)
    return 0.0 if v == 0 else v


def num(v):
    """A number as the game parses it from a name: no decimals when whole."""
    v = r4(float(v))
    return str(int(v)) if v == int(v) else repr(v)


# ---------------------------------------------------------------- tables

def load_tables():
    items, compose, storagebox, models = [], [], [], []
    for path in sorted(glob.glob(os.path.join(ITEMS_DIR, "*.json"))):
        with open(path, encoding="utf-8") as f:
            try:
                table = json.load(f)
            except ValueError as e:
                fail("%s: %s" % (os.path.relpath(path, ROOT), e))
        src = os.path.basename(path)
        for row in table.get("items", []):
            row = dict(row)
            row["_src"] = src
            items.append(row)
        compose += [list(c) + [src] for c in table.get("compose", [])]
        storagebox += [list(s) + [src] for s in table.get("storagebox", [])]
        models += table.get("models", [])
    seen = {}
    for row in items:
        if "id" not in row:
            fail("%s: an item has no id" % row["_src"])
        if row["id"] in seen:
            fail("id %d is in both %s and %s" % (row["id"], seen[row["id"]], row["_src"]))
        seen[row["id"]] = row["_src"]
        for key in row:
            if key != "_src" and key not in FIELD_KINDS and key not in TABLE_KEYS:
                warn("%s: item %d: unknown key %r (ignored)" % (row["_src"], row["id"], key))
    items.sort(key=lambda r: r["id"])
    return items, compose, storagebox, models


# ---------------------------------------------------------------- binary config

def pack_value(kind, value, where):
    try:
        if kind == "i32":
            return struct.pack("<i", int(value))
        if kind == "u8":
            return struct.pack("<B", int(value))
        if kind == "f32":
            return struct.pack("<f", float(value))
        if kind == "bool":
            return struct.pack("<B", 1 if value else 0)
        if kind == "str":
            data = (value or "").encode("utf-8")
            return struct.pack("<i", len(data)) + data
        if kind == "i32s":
            value = value or []
            return struct.pack("<i", len(value)) + b"".join(struct.pack("<i", int(v)) for v in value)
        if kind == "strs":
            value = value or []
            return struct.pack("<i", len(value)) + b"".join(pack_value("str", v, where) for v in value)
        if kind == "rgb":
            return struct.pack("<BBB", *[int(v) for v in value[:3]])
    except (struct.error, TypeError, ValueError, IndexError) as e:
        fail("%s: bad value %r (%s)" % (where, value, e))
    raise ValueError(kind)


def default_value(name, kind):
    if name == "scale":
        return 1.0
    if kind == "rgb":
        return [255, 255, 255, 255]
    return None if kind in ("str", "i32s", "strs") else 0


def item_config(items):
    out = [struct.pack("<i", len(items))]
    for row in items:
        for name, kind in FIELDS:
            value = row.get(name, default_value(name, kind))
            out.append(pack_value(kind, value, "%s: item %d: %s" % (row["_src"], row["id"], name)))
    return b"".join(out)


def compose_config(compose, ids):
    out = [struct.pack("<i", len(compose))]
    for c in compose:
        for v in c[:3]:
            if v not in ids:
                warn("%s: compose %r names unknown id %r" % (c[3], c[:3], v))
        out.append(struct.pack("<iii", *[int(v) for v in c[:3]]))
    return b"".join(out)


def write_config(items, compose):
    ids = {r["id"] for r in items}
    compose = sorted(compose, key=lambda c: tuple(c[:3]))
    assets = [
        {"type": "TextAsset", "name": "itemconfig",
         "bytes": base64.b64encode(item_config(items)).decode("ascii")},
        {"type": "TextAsset", "name": "composeconfig",
         "bytes": base64.b64encode(compose_config(compose, ids)).decode("ascii")},
    ]
    write_file("prefabs/config/config", dump({"assets": assets}))


# ---------------------------------------------------------------- model prefabs

def sprite(name, w, h):
    return {"type": "Sprite", "name": name, "width": int(round(w * 100)), "height": int(round(h * 100))}


def box(size, offset=None, trigger=False):
    c = {"type": "BoxCollider2D", "size": [r4(size[0]), r4(size[1])]}
    if offset and (offset[0] or offset[1]):
        c["offset"] = [r4(offset[0]), r4(offset[1])]
    if trigger:
        c["isTrigger"] = True
    return c


def write_models(models):
    """Model prefabs described in a table's "models": root at the foot, Model (layer 9) with the
    sprite and collider, Platform (area, surfaces or Point) and DragEfc when given."""
    for m in sorted(models, key=lambda m: m["name"]):
        name = m["name"]
        w, h = m["size"]
        children = []
        if "area" in m:
            ax, ay, aw, ah = m["area"]
            platform = {"name": "Platform", "layer": 11,
                        "components": [box([aw, ah], [ax, ay], True)], "children": []}
            for sname, sx, sy, sw in m.get("surfaces", []):
                platform["children"].append({"name": sname, "layer": 10, "pos": [sx, sy],
                                             "components": [box([sw, 0.1], [0, -0.05])]})
            if "point" in m:
                platform["children"].append({"name": "Point", "pos": list(m["point"])})
            children.append(platform)
        if "dragEfc" in m:
            children.append({"name": "DragEfc", "pos": list(m["dragEfc"])})
        model = {"name": "Model", "layer": 9,
                 "components": [{"type": "SpriteRenderer", "sprite": name, "sharedMaterial": "Sprites/Diffuse"},
                                box([w, h], [0, h / 2.0])]}
        if children:
            model["children"] = children
        prefab = {"name": name, "children": [model]}
        write_file("prefabs/model/" + name, dump({"assets": [prefab, sprite(name, w, h)]}))


# ---------------------------------------------------------------- reading model prefabs (for "on")

_prefab_cache = {}


def load_prefab(model):
    if model not in _prefab_cache:
        with open(os.path.join(ASSETS, "prefabs", "model", model), encoding="utf-8") as f:
            assets = json.load(f)["assets"]
        _prefab_cache[model] = next(a for a in assets
                                    if a.get("type", "GameObject") == "GameObject" and a["name"] == model)
    return _prefab_cache[model]


def vec(node, key, default):
    v = node.get(key, default)
    return [float(v[0]), float(v[1])]


def child(node, name):
    for c in node.get("children", []):
        if c.get("name") == name:
            return c
    return None


def step(pos, scale, node):
    """World position and scale of node, from its parent's world position and scale."""
    p = vec(node, "pos", [0, 0])
    s = vec(node, "scale", [1, 1])
    return [pos[0] + scale[0] * p[0], pos[1] + scale[1] * p[1]], [scale[0] * s[0], scale[1] * s[1]]


def component(node, type_name):
    for c in node.get("components", []):
        if c["type"] == type_name:
            return c
    return None


def model_frame(row, at):
    """The prefab's Model node with its world position and scale, for an instance at `at`."""
    prefab = load_prefab(row.get("model", ""))
    scale = [float(row.get("scale", 1.0))] * 2
    model = child(prefab, "Model")
    pos, sc = step(list(at), scale, model)
    return model, pos, sc


def surfaces(row, at):
    """(x centre, top y, width) of each place surface of the platform item at `at`."""
    model, mpos, msc = model_frame(row, at)
    out = []
    for p in model.get("children", []):
        if not p.get("name", "").startswith("Platform"):
            continue
        ppos, psc = step(mpos, msc, p)
        for s in p.get("children", []):
            c = component(s, "BoxCollider2D")
            if c is None:
                continue
            spos, ssc = step(ppos, psc, s)
            size = vec(c, "size", [1, 1])
            off = vec(c, "offset", [0, 0])
            out.append((spos[0] + ssc[0] * off[0], spos[1] + ssc[1] * (off[1] + size[1] / 2.0), abs(ssc[0] * size[0])))
    return out


def named_point(row, at, path):
    node, pos, sc = model_frame(row, at)
    for name in path:
        node = child(node, name)
        pos, sc = step(pos, sc, node)
    return pos


# ---------------------------------------------------------------- maps

class Instance(object):
    def __init__(self, row, pos, parent=None, depth=None, attach=None):
        self.row = row
        self.pos = pos
        self.parent = parent
        self.depth = depth
        self.attach = attach
        self.children = []


def place_instances(items, place):
    """Top-level instances ("at") and their children ("on", attached to the first instance of the
    parent id in the place, resolved until nothing more attaches)."""
    by_id = {r["id"]: r for r in items}
    tops = []
    order = []
    for row in items:
        for at in sorted(row.get("at", []), key=lambda a: (a[1], a[2])):
            if len(at) != 3:
                warn("%s: item %d: bad \"at\" %r" % (row["_src"], row["id"], at))
                continue
            if at[0] == place:
                inst = Instance(row, [float(at[1]), float(at[2])])
                tops.append(inst)
                order.append(inst)
    pending = []
    for row in items:
        for on in row.get("on", []):
            if len(on) != 4 or on[2] not in DEPTHS or on[3] not in (ATTACH_PLACE, ATTACH_POINT, ATTACH_SIT):
                warn("%s: item %d: bad \"on\" %r" % (row["_src"], row["id"], on))
                continue
            if on[0] == place:
                pending.append((row, on))
    while pending:
        left = []
        for row, on in pending:
            parent = next((i for i in order if i.row["id"] == on[1]), None)
            if parent is None:
                left.append((row, on))
                continue
            inst = Instance(row, None, parent, on[2], int(on[3]))
            parent.children.append(inst)
            order.append(inst)
        if len(left) == len(pending):
            for row, on in left:
                where = "not in place %d" % place if on[1] in by_id else "unknown"
                warn("%s: item %d: \"on\" parent %d %s" % (row["_src"], row["id"], on[1], where))
            break
        pending = left
    for inst in order:
        if inst.parent is None:
            position_children(inst)
    return tops


def position_children(parent):
    """World position of each child of parent, where the parent's platform, place point or seat
    puts it."""
    row = parent.row
    places = [c for c in parent.children if c.attach == ATTACH_PLACE]
    surf = surfaces(row, parent.pos) if places else []
    for c in parent.children:
        if c.attach == ATTACH_PLACE:
            # Spread over the surfaces in turn, evenly along each surface.
            k = places.index(c) % len(surf)
            on_k = [p for j, p in enumerate(places) if j % len(surf) == k]
            sx, sy, sw = surf[k]
            c.pos = [sx - sw / 2.0 + (on_k.index(c) + 0.5) * sw / len(on_k), sy]
        elif c.attach == ATTACH_POINT:
            p = named_point(row, parent.pos, ["Platform", "Point"])
            if int(row.get("type", 0)) == 3:
                p = [p[0], p[1] + COAT_HANGER_Y]
            c.pos = p
        else:
            # Sit: on the seat's first surface, the character's root SIT_Y_GAP below it.
            sx, sy, _ = surfaces(row, parent.pos)[0]
            c.pos = [sx, sy - SIT_Y_GAP]
        position_children(c)


def instance_node(inst, parent_pos):
    if inst.parent is None:
        name = str(inst.row["id"])
    else:
        name = "%d,%s,%d" % (inst.row["id"], inst.depth, inst.attach)
    node = {"name": name, "pos": [r4(inst.pos[0] - parent_pos[0]), r4(inst.pos[1] - parent_pos[1])]}
    if inst.children:
        node["children"] = [instance_node(c, inst.pos) for c in inst.children]
    return node


def write_map(items, place):
    tops = place_instances(items, place)
    scene_items = [instance_node(i, [0, 0]) for i in tops if int(i.row.get("layer", 0)) != 1]
    dist_items = [instance_node(i, [0, 0]) for i in tops if int(i.row.get("layer", 0)) == 1]
    bg = "map%d_bg" % place
    sky = "map%d_sky" % place
    grounds = []
    for gname, x0, x1 in GROUNDS[place]:
        grounds.append({"name": gname, "layer": 8, "pos": [r4((x0 + x1) / 2.0), r4(GROUND_Y - GROUND_DEPTH / 2.0)],
                        "components": [box([x1 - x0, GROUND_DEPTH])]})
    root = {"name": "Map%d" % place, "children": [
        {"name": "SceneLayer", "children": [
            {"name": "Item", "children": scene_items},
            {"name": "Border", "pos": [BORDER, 0]},
            {"name": "Audio"},
            {"name": "Texture", "children": [
                {"name": "Background", "pos": [BORDER / 2.0, 0],
                 "components": [{"type": "SpriteRenderer", "sprite": bg, "sharedMaterial": "Sprites/Diffuse"}]}]},
        ]},
        {"name": "DistLayer", "children": [
            {"name": "Item", "children": dist_items},
            {"name": "Border", "pos": [BORDER, 0]},
            {"name": "Texture", "children": [
                {"name": "Sky", "pos": [BORDER / 2.0, 0],
                 "components": [{"type": "SpriteRenderer", "sprite": sky, "sharedMaterial": "Sprites/Diffuse"}]}]},
        ]},
        {"name": "Ground", "layer": 8, "children": grounds},
    ]}
    for node in root["children"]:
        for c in node.get("children", []):
            if c.get("children") == []:
                del c["children"]
    assets = [root, sprite(bg, BORDER, 7.68), sprite(sky, BORDER, 7.68)]
    write_file("prefabs/map/map%d" % place, dump({"assets": assets}))
    return tops


# ---------------------------------------------------------------- storage drawer

def write_storagebox(items, storagebox):
    """The drawer: pinned to the screen's right edge by StorageBox.SetPositionX (root x = that
    edge, minus 2 when open); its panel (Floor) spans x 0..2 from the root, full screen height."""
    by_id = {r["id"]: r for r in items}
    drawer = []
    for s in sorted(storagebox, key=lambda s: tuple(s[:4])):
        item_id, map_id, x, y = s[:4]
        row = by_id.get(item_id)
        if row is None:
            warn("%s: storagebox item %r is unknown" % (s[4], item_id))
            continue
        if int(row.get("scriptType", 0)) != 1:
            warn("%s: storagebox item %d is not a character (scriptType 1): the drawer does not lay it out" % (s[4], item_id))
        drawer.append({"name": "%d,%d,%s,%s" % (item_id, map_id, num(x), num(y))})
    item_node = {"name": "Item"}
    if drawer:
        item_node["children"] = drawer
    root = {"name": "storagebox", "children": [
        {"name": "Floor", "layer": 13, "pos": [1, 0],
         "components": [{"type": "SpriteRenderer", "sprite": "storagebox_floor", "sharedMaterial": "Sprites/Diffuse"},
                        box([2.5, 7.68], [-0.25, 0])],
         "children": [
             {"name": "Anchor", "layer": 13, "pos": [0, 0, -0.05],
              "components": [box([2, 7.68])],
              "children": [
                  {"name": "Box", "children": [item_node]},
                  {"name": "LockMask", "pos": [0, 0, -0.2],
                   "components": [{"type": "SpriteRenderer", "sprite": "storagebox_lockmask", "sharedMaterial": "Sprites/Diffuse"}],
                   "children": [
                       {"name": "BtnLock", "layer": 14,
                        "components": [{"type": "SpriteRenderer", "sprite": "storagebox_lock", "sharedMaterial": "Sprites/Diffuse"},
                                       box([1, 1])]}]},
              ]}]},
        {"name": "Btn", "pos": [-0.4, 2.6, -0.1], "children": [
            {"name": "Open", "layer": 14,
             "components": [{"type": "SpriteRenderer", "sprite": "storagebox_btn_1", "sharedMaterial": "Sprites/Diffuse"},
                            box([0.8, 0.8]),
                            {"type": "FrameAnimation", "sprites": ["storagebox_btn_1", "storagebox_btn_2", "storagebox_btn_3"],
                             "frameRate": 12, "loop": False}]}]},
    ]}
    assets = [root, sprite("storagebox_floor", 2, 7.68), sprite("storagebox_lockmask", 2, 7.68),
              sprite("storagebox_lock", 1, 1), sprite("storagebox_btn_1", 0.8, 0.8),
              sprite("storagebox_btn_2", 0.8, 0.8), sprite("storagebox_btn_3", 0.8, 0.8)]
    write_file("prefabs/map/storagebox", dump({"assets": assets}))


# ---------------------------------------------------------------- effects and manifest

def write_effects(items):
    names = set(FIXED_EFFECTS)
    for row in items:
        for key in ("effect", "dragEfc"):
            if row.get(key):
                names.add(row[key])
    for name in sorted(names):
        if not os.path.isfile(os.path.join(ASSETS, "assets", "effect", name)):
            prefab = {"name": name, "components": [{"type": "ParticleSystem", "loop": False, "duration": 1}]}
            write_file("assets/effect/" + name, dump({"assets": [prefab]}))


def write_manifest(items):
    """Every bundle file on disk, none with dependencies."""
    on_disk = set()
    for dirpath, _, files in os.walk(ASSETS):
        for fn in files:
            rel = os.path.relpath(os.path.join(dirpath, fn), ASSETS).replace(os.sep, "/")
            if rel != "StreamingAssets":
                on_disk.add(rel)
    for row in items:
        if row.get("model") and "prefabs/model/" + row["model"] not in on_disk:
            warn("%s: item %d: model bundle prefabs/model/%s is missing" % (row["_src"], row["id"], row["model"]))
    lines = ['{"assets":[', ' {"type":"AssetBundleManifest","name":"AssetBundleManifest","bundles":{']
    keys = sorted(on_disk)
    for i, b in enumerate(keys):
        lines.append("  %s:[]%s" % (dump(b), "," if i < len(keys) - 1 else ""))
    lines.append(" }}")
    lines.append("]}")
    with open(os.path.join(ASSETS, "StreamingAssets"), "w", encoding="utf-8", newline="\n") as f:
        f.write("\n".join(lines) + "\n")


def main():
    items, compose, storagebox, models = load_tables()
    write_models(models)
    write_config(items, compose)
    for place in PLACES:
        write_map(items, place)
    write_storagebox(items, storagebox)
    write_effects(items)
    write_manifest(items)
    print("%d items, %d compose rows, %d drawer items, %d warnings" % (len(items), len(compose), len(storagebox), len(warnings)))


if __name__ == "__main__":
    main()
