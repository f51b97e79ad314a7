/*
 * Lets the player paint on an item's sprite by keeping an RGB byte copy of its texture. Touch
 * handlers turn world positions into texel coordinates, and Paint stamps round brushes along the
 * stroke into the byte buffer and sets a dirty flag. LateUpdate uploads the buffer to the texture
 * once per frame when that flag is set. Saved pixels are restored in Init, and PackData compresses
 * the buffer onto SaveManager instead of into the item's JSON.
 */
using DG.Tweening;
using UnityEngine;
using SimpleJSON;
using Game.Core;
using Game.Const;
using Game.Utils;
using Game.Manager;
using Game.Main.Model;

namespace Game.Component
{
	public class PaintBoardItem : BaseItem
	{
		private Sprite sprite;
		private Texture2D texture;
		private int texWidth;
		private int texHeight;
		private int boardWidth;
		private int boardHeight;
		private float boardX;
		private float boardY;
		private float scaleX;
		private float scaleY;
		/// <summary>
		/// Row-major RGB buffer: the bytes of texel (x, y) start at index (texWidth * y + x) * 3.
		/// </summary>
		private byte[] pixels;
		/// <summary>
		/// Dirty flag, so several strokes in one frame cost only one texture upload in
		/// UpdateTexture.
		/// </summary>
		private bool textureNeedsUpdate;
		/// <summary>
		/// Brush radius in texels; Paint also uses it as the move distance above which a stroke
		/// becomes a line.
		/// </summary>
		private int brushSize = 5;
		/// <summary>
		/// Finger that owns the current stroke, or -1 when there is none; other fingers are ignored
		/// until TouchUp resets it.
		/// </summary>
		private int clrFingerId = -1;
		private Vector2 oldUV = new Vector2();
		private Vector2 curUV = new Vector2();
		public Color32 paintColor;

		/// <summary>
		/// Scratch state shared by DrawRect, DrawLine and DrawCircle; DrawLine's x0 to y1 survive
		/// its calls to DrawCircle because that method writes only pixel, r2, area, rr, tx and ty.
		/// </summary>
		private int x0; 
		private int y0;
		private int x1;
		private int y1;
		private int dx;
		private int dy;
		private int sx;
		private int sy;
		private int err;
		private int minDistance;
		private int pixelCount;
		private int e2;
		private bool loopDraw;
		private int r2;
		private int area;
		private int rr;
		private int tx;
		private int ty;
		private int pixel;

		public PaintBoardItem()
		{
		}

		public override void Init(ItemArchiveData data)
		{
			base.Init(data);

			sprite = model.GetComponent<SpriteRenderer>().sprite;
			texture = sprite.texture;
			texWidth = texture.width;
			texHeight = texture.height;
			scaleX = model.localScale.x;
			scaleY = model.localScale.y;
			// Board size in on-screen pixels; divided by 100 below to get world units, the scale
			// every touch-to-texel conversion relies on.
			boardWidth = (int)(texture.width * scaleX);
			boardHeight = (int)(texture.height * scaleY);
			boardX = boardWidth / 100f;
			boardY = boardHeight / 100f;
			// A missing save, or one whose length is not width × height × 3, starts a fresh
			// all-white board instead.
			if (data.pixels == null || data.pixels.Length != texWidth * texHeight * 3)
			{
				pixels = new byte[texWidth * texHeight * 3];
				int count = 0;
				for(int i = 0; i < texWidth; i++)
				{
					for(int j = 0; j < texHeight; j++)
					{
						pixels[count] = 255;
						pixels[count + 1] = 255;
						pixels[count + 2] = 255;
						count = count + 3;
					}
				}
			}

			else
			{
				pixels = data.pixels;
				textureNeedsUpdate = true;
				// Uploads restored pixels at once rather than waiting for the first LateUpdate.
				UpdateTexture();
			}
			paintColor = data.paintColor;
		}

		protected override void LateUpdate()
		{
			UpdateTexture();
		}

		private void UpdateTexture()
		{
			if (textureNeedsUpdate)
			{
				textureNeedsUpdate = false;
				// The raw bytes are copied straight into the texture, so their layout must match
				// the texture's format and size; Apply(false) pushes them without rebuilding
				// mipmaps.
				texture.LoadRawTextureData(pixels);
				texture.Apply(false);
			}
		}

		public override void TouchDown(TouchEventData touchEventData)
		{
			if (clrFingerId < 0) 
			{
				clrFingerId = touchEventData.fingerId;
				// Shifts the touch so the board's left edge is 0, converts world units to texels
				// (×100, ÷scale) and clamps the result. Example: a 200-texel board at scale 1 is 2
				// units wide, so a touch 0.5 units left of its centre gives (−0.5 + 1) × 100 = 50.
				curUV.x = CheckPixelX((int)(((touchEventData.curPos.x - model.position.x + boardX / 2) * 100) / scaleX));
				curUV.y = CheckPixelY(((int)(((touchEventData.curPos.y - model.position.y + boardY / 2) * 100)/ scaleY)));
				// Start and end are the same point, so the first Paint stamps a single disc.
				oldUV = curUV;
				Paint(oldUV, curUV, paintColor);
			}
		}

		public override void TouchMove(TouchEventData touchEventData)
		{
			if (clrFingerId == touchEventData.fingerId)
			{
				Paint(touchEventData);
			}
		}

		public override void TouchUp(TouchEventData touchEventData)
		{
			if (clrFingerId == touchEventData.fingerId) 
			{
				clrFingerId = -1;
				Paint(touchEventData);
			}
		}

		private void Paint(TouchEventData touchEventData)
		{
			oldUV = curUV;
			curUV.x = CheckPixelX((int)(((touchEventData.curPos.x - model.position.x + boardX / 2) * 100) / scaleX));
			curUV.y = CheckPixelY(((int)(((touchEventData.curPos.y - model.position.y + boardY / 2) * 100) / scaleY)));
			Paint(oldUV, curUV, paintColor);
		}

		public void Eraser(Vector2 startPoint, Vector2 endPoint)
		{
			// Locals shadow the stroke fields, so erasing never disturbs an active paint stroke.
			Vector2 oldUV = new Vector2();
			Vector2 curUV = new Vector2();
			oldUV.x = CheckPixelX((int)(((startPoint.x - model.position.x + boardX / 2) * 100) / scaleX));
			oldUV.y = CheckPixelY(((int)(((startPoint.y - model.position.y + boardY / 2) * 100) / scaleY)));
			curUV.x = CheckPixelX((int)(((endPoint.x - model.position.x + boardX / 2) * 100) / scaleX));
			curUV.y = CheckPixelY(((int)(((endPoint.y - model.position.y + boardY / 2) * 100) / scaleY)));
			// Only the r, g and b bytes are written, so this colour's alpha has no effect.
			DrawRect(oldUV, curUV, new Color32(255, 255, 255, 0));
			textureNeedsUpdate = true;
		}

		private void Paint(Vector2 startPoint, Vector2 endPoint, Color32 color)
		{
			// Moves longer than the brush radius are drawn as a line of stamps so fast drags leave
			// no gaps; shorter ones just stamp at the end point.
			if (Vector2.Distance(endPoint, startPoint) > brushSize)
			{
				DrawLine(startPoint, endPoint, color);
			}

			else
			{
				DrawCircle((int)endPoint.x, (int)endPoint.y, color);
			}
			textureNeedsUpdate = true;
		}

		private void DrawRect(Vector2 start, Vector2 end, Color32 color)
		{
			x0 = (int)start.x;
			y0 = (int)start.y;
			x1 = (int)end.x;
			y1 = (int)end.y;
	
			// Fills columns x0 to x1 − 1 and rows y0 to y1 − 1; nothing is drawn unless start lies
			// left of and below end.
			for (int i = x0; i < x1; i++)
			{
				for (int j = y0; j < y1; j++)
				{
					pixel = (texWidth * j + i) * 3;
					pixels[pixel] = color.r;
					pixels[pixel + 1] = color.g;
					pixels[pixel + 2] = color.b;
				}
			}
		}

		private void DrawLine(Vector2 start, Vector2 end, Color32 color)
		{
			x0 = (int)start.x;
			y0 = (int)start.y;
			x1 = (int)end.x;
			y1 = (int)end.y;
			dx = Mathf.Abs(x1 - x0);
			dy = Mathf.Abs(y1 - y0);
			if (x0 < x1)
			{
				sx = 1;
			}
			else
			{
				sx = -1;
			}
			
			if (y0 < y1)
			{
				sy = 1;
			}
			else
			{
				sy = -1;
			}
			
			// Bresenham walk: err tracks the drift from the true line, and each step moves in x, y
			// or both.
			err = dx - dy;
			loopDraw = true;
			// A disc is stamped every minDistance + 1 steps; with brushSize 5 that is every third
			// texel, since 5 >> 1 = 2.
			minDistance = brushSize >> 1;
			pixelCount = 0;
			e2 = 0;
			while (loopDraw)
			{
				pixelCount++;
				if(pixelCount > minDistance)
				{
					pixelCount = 0;
					DrawCircle(x0 , y0, color);
				}
				
				// Marks the end as reached; the step code below still runs once more before the
				// loop stops.
				if(x0 == x1 && y0 == y1)
				{
					loopDraw = false;
				}

				e2 = 2 * err;
				if(e2 > -dy)
				{
					err -= dy;
					x0 += sx;
				}
				
				if(e2 < dx)
				{
					err += dx;
					y0 += sy;
				}
			} 
		}

		public void DrawCircle(int x, int y, Color32 color)
		{
			pixel = 0;
			// Scans the 2r × 2r square around (x, y) with offsets from −r to r − 1 and keeps cells
			// strictly inside radius r. With brushSize 5 that is 100 cells; i = 37 gives tx = 7 −
			// 5 = 2 and ty = 3 − 5 = −2.
			r2 = brushSize * brushSize;
			area = r2 << 2;
			rr = brushSize << 1;
			for (int i = 0; i < area; i++)
			{
				tx = (i % rr) - brushSize;
				ty = (i / rr) - brushSize;
				if (tx * tx + ty * ty < r2)
				{
					// Off-texture cells are skipped, so a brush near an edge is clipped instead of
					// wrapping into the next row.
					if (x + tx < 0 || y + ty < 0 || x + tx >= texWidth || y + ty >= texHeight)
					{
						continue;
					}
					pixel = (texWidth * (y + ty) + x + tx) * 3;
					pixels[pixel] = color.r;
					pixels[pixel + 1] = color.g;
					pixels[pixel + 2] = color.b;
				}
			}
		}

		private int CheckPixelX(int x)
		{
			if (x < 0) 
			{
				return 0;
			} 
			else if (x > texWidth) 
			{
				return texWidth;
			} 
			else 
			{
				return x;
			}
		}

		private int CheckPixelY(int y)
		{
			if (y < 0)
			{
				return 0;
			} 
			else if (y > texHeight) 
			{
				return texHeight;
			} 
			else 
			{
				return y;
			}
		}

		public override void PackData(JSONObject obj)
		{
			base.PackData(obj);
			if (pixels != null)
			{
				// The whole buffer goes to the save manager in compressed form, not into obj.
				Singleton<SaveManager>.Instance.paintBoard = Compressor.CompressToString(pixels);
			}
			// Only r, g and b are saved; alpha is not packed.
			obj[AttributeName.PAINT_COLOR_R] = (int)paintColor.r;
			obj[AttributeName.PAINT_COLOR_G] = (int)paintColor.g;
			obj[AttributeName.PAINT_COLOR_B] = (int)paintColor.b;
		}
	}
}
