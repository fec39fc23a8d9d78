/*
 * Picks the animation this animal plays when it is chosen at one of eight places in one of four
 * worlds, for a correct or a wrong choice, with the same structure as HAS2CowyAnimations. Awake
 * maps world keys 0 to 3 to a picker, and getAnimation calls the picker for the given world. Each
 * picker switches on the place to a builder below, and places without a case use the plain happy
 * and nono animations. The wrong-water, nono-step and cactus builders share one nonoFirstTime
 * flag, so only the first of them called after a reset plays its one-off clip; ResetNono clears
 * the flag.
 */
namespace Belsadex.Bravetor.Lessons
{
using UnityEngine;
using System.Collections.Generic;
	
	public class HAS2ElliotAnimations : AnimalAnimations 
	{
		/// <summary>
		/// Once any of the three one-off builders sets it, all three return their repeat version
		/// until ResetNono.
		/// </summary>
		private bool nonoFirstTime = false;

		public override AnimalAnimation getAnimation(int world, int place, bool correct)
		{
			// Needs Awake to have filled dicFunc first; a world not in 0–3 throws
			// KeyNotFoundException.
			return dicFunc[world](place, correct);
		}

		public override void Awake()
		{
			dicFunc = new Dictionary<int, GetAnimationFunc>(){{0, getAnimationWord0},{1, getAnimationWord1},{2, getAnimationWord2},{3, getAnimationWord3}};
		}

		public override Vector2 getColliderOffset(int world, int place)
		{
			if(world == 0 && place == 2)
			{
				// For world 0, place 2 this animal's offset is (4.1, -1.77); all other pairs get
				// zero.
				return new Vector2(4.1f, -1.77f);
			}

			return Vector2.zero;
		}

		private AnimalAnimation getAnimationWord0(int place, bool correct)
		{
			switch(place)
			{
				case 1:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 2:
					// Place 2 uses the water clips; only the first wrong choice gets
					// "outOfWaterNoNo".
					return (correct ? getWaterHappyAnimation() : getWaterNoNoAnimation());
				case 3:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 4:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 5:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 6:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 7:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				default:
					return (correct ? getHappyAnimation() : getNonoAnimation());
			}
		}

		private bool isInvertedWord1(int place)
		{
			int p = place;
			switch(p)
			{
				default:
					return false;
			}
		}

		private AnimalAnimation getAnimationWord1(int place, bool correct)
		{
			switch(place)
			{
				case 2:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 3:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 4:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 5:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 7:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 8:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				default:
					return (correct ? getHappyAnimation() : getNonoAnimation());
			}
		}

		private bool isInvertedWord2(int place)
		{
			return false;
		}

		private AnimalAnimation getAnimationWord2(int place, bool correct)
		{
			// Places 1, 2, 3, 6, 7 and 8 all give the step pair, and place 5 falls to the default.
			switch(place)
			{
				case 1:
				case 7:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 2:
				case 3:
				case 6:
				case 8:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 4:
					// Place 4 gives the cactus animation whether the choice is right or wrong, and
					// it also uses up nonoFirstTime, e.g. a first call returns "cactus" and a
					// second returns no clip name.
					return (correct ? getCactusAnimation() : getCactusAnimation());
				default:
					return (correct ? getHappyAnimation() : getNonoAnimation());
			}
		}

		private bool isInvertedWord3(int place)
		{
			return false;
		}

		private Vector3 getPosWord3(int place)
		{
			
			int p = place;

			return Vector3.zero;
		}

		private AnimalAnimation getAnimationWord3(int place, bool correct)
		{
			// Unlike HAS2CowyAnimations, world 3 has no chimney case here, so place 8 falls to the
			// default pair.
			switch(place)
			{
				case 1:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 3:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 4:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 5:
					// Place 5 detaches this object from its parent for either answer.
					return (correct ? getHappyLoseParentAnimation() : getNonoLoseParentAnimation());
				default:
					return (correct ? getHappyAnimation() : getNonoAnimation());
			}
		}


		#region ANIMATIONS

		private AnimalAnimation getHappyAnimation()
		{
			// Same name as the HAS2CowyAnimations builder but with its own values: this happy hop
			// rises to 0.75 and passes 0.5 as its float.
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(0, .75f, 0)}, .5f);
		}

		private AnimalAnimation getHappyLeftAnimation()
		{
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(-1.2f, 0, 0)}, 1.5f);
		}

		private AnimalAnimation getHappyIgloo()
		{
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(1.2f, 0, -5)}, 1.5f);
		}
		
		private AnimalAnimation getHappyRightAnimation()
		{
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(1.2f, 0, 0)}, 1.5f);
		}
		
		private AnimalAnimation getNonoAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(0, 0.7f, 0), new Vector3(0, .75f, 0), new Vector3(0, .75f, 0), new Vector3(0, .75f, 0), new Vector3(0, 0, 0)}, 6f);
		}
		
		private AnimalAnimation getNonoTopLeftAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(-0.8f, 1.3f, 0), new Vector3(-0.9f, 1.5f, 0), new Vector3(-1f, 1.5f, 0), new Vector3(-0.9f, 1.3f, 0), new Vector3(0, 0, 0)}, 4f);
		}
		
		private AnimalAnimation getNonoLeftAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(-1, 0, 0), new Vector3(-1, 0, 0), new Vector3(-1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 0, 0)}, 6f);
		}
		
		private AnimalAnimation getNonoRightAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(1f, 0, 0), new Vector3(1f, 0, 0), new Vector3(1f, 0, 0), new Vector3(1f, 0, 0), new Vector3(0, 0, 0)}, 6f);
		}


		private AnimalAnimation getCactusAnimation()
		{
			// The first call returns "cactus" and sets nonoFirstTime; later calls return an
			// animation with no clip name until ResetNono.
			if (!nonoFirstTime)
            {
                nonoFirstTime = true;
                return new AnimalAnimation("cactus", null, 0);
            }
            else
            {
                return new AnimalAnimation(null, null, 0);
            }
		}
		
		private AnimalAnimation getNonoTopRightAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(0.8f, 1.3f, 0), new Vector3(0.9f, 1.5f, 0), new Vector3(1f, 1.5f, 0), new Vector3(0.9f, 1.3f, 0), new Vector3(0, 0, 0)}, 4f);
		}


		private AnimalAnimation getWaterHappyAnimation()
		{
			return new AnimalAnimation("outOfWaterHappy", null, 0);
		}

		private AnimalAnimation getWaterNoNoAnimation()
		{
			if (!nonoFirstTime)
            {
                nonoFirstTime = true;
                return new AnimalAnimation("outOfWaterNoNo", null, 0);
            }
            else
            {
                return new AnimalAnimation(null, null, 0);
            }
		}
		
		private AnimalAnimation getHappyStepAnimation()
		{
			return new AnimalAnimation("happyStep", null, 0);
		}
		
		private AnimalAnimation getNonoStepAnimation()
		{
            if (!nonoFirstTime)
            {
                // Together with the first "nonoStep", this shifts the first child 1.15 units right
                // in local space, once per reset.
                updateCollider();

                nonoFirstTime = true;
                return new AnimalAnimation("nonoStep", null, 0);
            }
            else
            {
                // Later wrong choices get the plain "nono" clip.
                return new AnimalAnimation("nono", null, 0);
            }            
		}
		
		private AnimalAnimation getNonoLoseParentAnimation()
		{
			// Setting the parent to null keeps the world position, so the animal stays in place
			// after detaching.
			transform.parent = null;
			return new AnimalAnimation("nono", null, 0);
		}
		
		private AnimalAnimation getHappyLoseParentAnimation()
		{
			transform.parent = null;
			return new AnimalAnimation("happy", null, 0);
		}

		void updateCollider()
		{
            // Needs at least one child transform.
            Transform animationTransform = transform.GetChild(0);
            animationTransform.localPosition += new Vector3(1.15f, 0, 0);
        }

        public void ResetNono()
        {
            // Lets the next wrong water, step or cactus choice play its one-off clip again.
            nonoFirstTime = false;
        }
        



		#endregion
	}

}
