/*
 * Drives a character face's brow, eye, nose, mouth and feature sprites, plus a small set of timed
 * expressions. Brow, eye and mouth each keep a sprite table indexed by their state enum. SetBrow,
 * SetEye and SetMouth fill that table from a source transform and its siblings, and the
 * Change*State methods pick an entry from it. The ill flag overrides those picks whenever a part
 * is refreshed. ChangeAnimation sets the expression and its starting eye and mouth states; Blink
 * and Eat advance only when LateUpdate is called, and it returns them to Default when they finish.
 */
using UnityEngine;
using Game.XH;

namespace Game.Component.Character
{
    public class Face : CharacterComponent
    {
        /// <summary>
        /// Values double as indices into browSprites, so Normal is slot 0 and Ill is slot 1;
        /// reordering them changes which sprite is shown.
        /// </summary>
        public enum BrowState
        {
            Normal,
            Ill,
        }

        /// <summary>
        /// Same indexing rule for eyeSprites: Normal 0, Close 1, Happy 2, Ill 3.
        /// </summary>
        public enum EyeState
        {
            Normal,
            Close,
            Happy,
            Ill,
        }

        /// <summary>
        /// Same indexing rule for mouthSprites: Normal 0, Open 1, Ill 2.
        /// </summary>
        public enum MouthState
        {
            Normal,
            Open,
            Ill,
        }

        /// <summary>
        /// Expression set by ChangeAnimation; Blink and Eat end on their own in LateUpdate, while
        /// Sleep holds until Default is requested.
        /// </summary>
        public enum State
        {
            Default,
            Blink,
            Eat,
            Sleep,
        }

        /// <summary>
        /// Ids of the parts currently applied; each setter skips a matching id, so with the 0 start
        /// value a first call with id 0 does nothing.
        /// </summary>
        public int browId = 0;
        public int eyeId = 0;
		public int mouthId = 0;
		public int noseId = 0;
		public int featureId = 0;
        public Transform eye;
        public Transform brow;
        public Transform mouth;
        public Transform nose;
        public Transform feature;
        public SpriteRenderer[] eyeSprites = new SpriteRenderer[4];
        public SpriteRenderer[] mouthSprites = new SpriteRenderer[3];
        public SpriteRenderer[] browSprites = new SpriteRenderer[2];

        EyeState eyeState;
        MouthState mouthState;
        BrowState browState;
        public State state;

        /// <summary>
        /// animTime accumulates seconds within the current Blink or Eat step; eatTime counts
        /// completed 0.2 s Eat steps; isClosing marks a Blink that has not yet ended.
        /// </summary>
        float animTime;
        bool isClosing;
        int eatTime;
        bool isIll;

        public Face(Transform trans) : base(trans)
        {
            // Brow, Eye, Nose and Mouth are looked up by child name and given the same small
            // negative local Z offset as the face; Feature is found but gets no offset.
            trans.SetLocalZ(-1.0f / 100000);
            brow = trans.Find("Brow");
            brow.SetLocalZ(-1.0f / 100000);

            eye = trans.Find("Eye");
            eye.SetLocalZ(-1.0f / 100000);

            nose = trans.Find("Nose");
            nose.SetLocalZ(-1.0f / 100000);

            mouth = trans.Find("Mouth");
            mouth.SetLocalZ(-1.0f / 100000);

            feature = trans.Find("Feature");
        }

        #region 基础

        public void LateUpdate()
        {
            if (state == State.Default)
            {
                return;
            }

            // A Blink ends once more than 0.25 s has accumulated since ChangeAnimation started it,
            // and the eyes stay closed until then.
            if (state == State.Blink)
            {
                if (isClosing)
                {
                    animTime += Time.deltaTime;
                    if (animTime > 0.25f)
                    {
                        isClosing = false;
                        ChangeAnimation(State.Default);
                    }
                }
            }
            else if (state == State.Eat)
            {
                animTime += Time.deltaTime;
                // Eat runs nine 0.2 s steps, about 1.8 s in all; the frame that finishes a step
                // only advances the counter and applies no scale.
                if (animTime >= 0.2f)
                {
                    eatTime++;
                    animTime = 0;
                    if (eatTime >= 9)
                    {
                        // The last step (eatTime 8) is an even shrink step that leaves the mouth
                        // near 0.8, so it is set back to full size before returning to Default.
                        mouth.SetLocalScaleXY(1, 1);
                        ChangeAnimation(State.Default);
                    }
                }
                else
                {
                    // Even steps shrink the mouth and odd steps grow it back: over the 0.2 s step
                    // the even step goes from 1 to 0.8 and the odd step from 0.8 to 1.0.
                    if (eatTime % 2 == 0)
                    {
                        float mouthScale = 1.0f - (animTime / 0.2f) * 0.2f;
                        mouth.SetLocalScaleXY(mouthScale, mouthScale);
                    }
                    else
                    {
                        float mouthScale = (animTime / 0.2f) * 0.2f + 0.8f;
                        mouth.SetLocalScaleXY(mouthScale, mouthScale);
                    }
                }
            }
        }

        /// <summary>
        /// Sleep can be left only by asking for Default; any other request while asleep is ignored.
        /// There is no same-state guard, so a repeated Blink or Eat request restarts its timer, and
        /// every accepted call resets the mouth scale, undoing a partly finished Eat shrink.
        /// </summary>
        public void ChangeAnimation(State val)
        {
            if (state == State.Sleep && val != State.Default)
            {
                return;
            }

            state = val;

            mouth.SetLocalScaleXY(1, 1);
            if (state == State.Default)
            {
                // Default restores only the eyes; the mouth keeps whatever state it had.
                ChangeEyeState(EyeState.Normal);
            }
            else if (state == State.Blink)
            {
                isClosing = true;
                animTime = 0;
                ChangeEyeState(EyeState.Close);
            }
            else if (state == State.Eat)
            {
                animTime = 0;
                eatTime = 0;
                ChangeEyeState(EyeState.Happy);
                ChangeMouthState(MouthState.Normal);
            }
            else if (state == State.Sleep)
            {
                ChangeEyeState(EyeState.Close);
                ChangeMouthState(MouthState.Normal);
            }
        }

        #endregion

		#region 眉毛

        public void SetBrow(int id, Transform copy)
		{
			if (browId == id)
			{
				return;
			}

			browId = id;
            // Slot 0 comes from the given transform itself, while the Ill slot is read from a
            // sibling named Ill and only while empty, so later brow changes keep the first Ill
            // sprite found.
            browSprites[0] = copy.GetComponent<SpriteRenderer>();
            if (browSprites[1] == null)
            {
                browSprites[1] = copy.parent.Find("Ill").GetComponent<SpriteRenderer>();
            }
            ResetBrow();
        }

        public void ChangeBrowState(BrowState val)
		{
			if (browState == val)
			{
				return;
			}

			browState = val;
            ResetBrow();
		}

        void ResetBrow()
        {
            // While ill the Ill brow is shown whatever browState holds; the stored state comes
            // back when IsIll(false) refreshes it.
            if (isIll)
            {
                ChangeSprite(brow, browSprites[(int)BrowState.Ill]);
            }
            else
            {
                ChangeSprite(brow, browSprites[(int)browState]);
            }
        }
		#endregion

		#region 眼睛

		public void SetEye(int id, Transform copy)
		{
			if (eyeId == id)
			{
				return;
			}

			eyeId = id;
            // Unlike the brow, the normal eye is the child named Normal of the given transform,
            // while Close, Happy and Ill are its siblings, each looked up only while its slot is
            // empty.
            eyeSprites[0] = copy.Find("Normal").GetComponent<SpriteRenderer>();
            if (eyeSprites[1] == null)
            {
                eyeSprites[1] = copy.parent.Find("Close").GetComponent<SpriteRenderer>();
            }
            if (eyeSprites[2] == null)
            {
                eyeSprites[2] = copy.parent.Find("Happy").GetComponent<SpriteRenderer>();
            }
            if (eyeSprites[3] == null)
            {
                eyeSprites[3] = copy.parent.Find("Ill").GetComponent<SpriteRenderer>();
            }
            ResetEye();
        }

		public void ChangeEyeState(EyeState val)
		{
			if (eyeState == val)
			{
				return;
			}

			eyeState = val;
            ResetEye();
        }

        void ResetEye()
        {
            if (isIll)
            {
                ChangeSprite(eye, eyeSprites[(int)EyeState.Ill]);
            }
            else
            {
                ChangeSprite(eye, eyeSprites[(int)eyeState]);
            }
        }

		#endregion

		#region 鼻子

        public void SetNose(int id, Transform copy)
		{
            // Nose and mouth skip a null source and keep the current id and sprite; brow, eye and
            // feature have no such check.
            if (noseId == id || copy == null)
			{
				return;
			}

			noseId = id;
            ChangeSprite(nose, copy);
        }

		#endregion

		#region 嘴巴

        public void SetMouth(int id, Transform copy)
		{
            if (mouthId == id || copy == null)
			{
				return;
			}

			mouthId = id;
            mouthSprites[0] = copy.Find("Normal").GetComponent<SpriteRenderer>();
            if (mouthSprites[1] == null)
            {
                mouthSprites[1] = copy.parent.Find("Open").GetComponent<SpriteRenderer>();
            }
            if (mouthSprites[2] == null)
            {
                mouthSprites[2] = copy.parent.Find("Ill").GetComponent<SpriteRenderer>();
            }
            ResetMouth();
        }

		public void ChangeMouthState(MouthState val)
		{
			if (mouthState == val)
			{
				return;
			}

			mouthState = val;
            ResetMouth();
        }

        void ResetMouth()
        {
            // Illness replaces only the Normal mouth: with isIll true, an Open mouth still shows
            // slot 1, but a Normal mouth shows slot 2 (Ill).
            if (isIll && mouthState == MouthState.Normal)
            {
                ChangeSprite(mouth, mouthSprites[(int)MouthState.Ill]);
            }
            else
            {
                ChangeSprite(mouth, mouthSprites[(int)mouthState]);
            }
        }

		#endregion

		#region 特征

        public void SetFeature(int id, Transform copy)
		{
			if (featureId == id)
			{
				return;
			}

			featureId = id;
            ChangeSprite(feature, copy);
        }

		#endregion

        /// <summary>
        /// Refreshes eye, brow and mouth even when the value is unchanged, because the Reset
        /// methods are the only place the ill override is applied.
        /// </summary>
        public void IsIll(bool val)
        {
            isIll = val;
            ResetEye();
            ResetBrow();
            ResetMouth();
        }
	}
}
