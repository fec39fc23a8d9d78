/*
 * Picks the animation this animal plays when it is chosen at one of eight places in one of four
 * worlds, for a correct or a wrong choice. Awake fills dicFunc with one picker per world, under
 * keys 0 to 3. getAnimation calls the picker for the given world, and that picker switches on the
 * place to one of the builders below; places without a case use the plain happy and nono
 * animations. The water and step wrong-answer builders share the nonoFirstTime flag, so only the
 * first wrong choice plays the one-off clip, until ResetNono clears the flag.
 */
namespace Belsadex.Bravetor.Lessons
{
using UnityEngine;
using System.Collections.Generic;
	
	public class HAS2CowyAnimations : AnimalAnimations 
	{
		/// <summary>
		/// Shared by getWaterNoNoAnimation and getNonoStepAnimation: once either one returns its
		/// one-off clip, both return their repeat version until ResetNono.
		/// </summary>
		private bool nonoFirstTime = false;

		public override AnimalAnimation getAnimation(int world, int place, bool correct)
		{
			// dicFunc is filled in Awake, so this needs Awake to have run first; a world outside
			// 0–3 is not a key, and the dictionary indexer throws KeyNotFoundException.
			return dicFunc[world](place, correct);
		}
	
		public override void Awake()
		{
			dicFunc = new Dictionary<int, GetAnimationFunc>(){{0, getAnimationWord0},{1, getAnimationWord1},{2, getAnimationWord2},{3, getAnimationWord3}};
		}

		public override Vector2 getColliderOffset(int world, int place)
		{
			// Only world 0, place 2 has an offset: getColliderOffset(0, 2) gives (1.84, -0.96),
			// and every other pair gives zero.
			if(world == 0 && place == 2)
			{
				return new Vector2(1.84f, -0.96f);
			}

			return Vector2.zero;
		}

		private bool isInvertedWord0(int place)
		{
			switch(place)
			{
				default:
					return false;
			}
		}

		private AnimalAnimation getAnimationWord0(int place, bool correct)
		{
			switch(place)
			{
				case 1:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 2:
					// For a wrong choice, getAnimation(0, 2, false) returns "outOfWaterNoNo" the
					// first time and an animation with no clip name after that.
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
					// Place 8, and any value outside 1–7, lands here.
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
			// In world 1, places 1 and 6 fall to the plain happy/nono pair.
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
			int p = place;
			switch(p)
			{
				default:
					return false;
			}
		}

		private AnimalAnimation getAnimationWord2(int place, bool correct)
		{
			// Only place 1 uses the left-front happy path; places 4 and 5 fall to the default.
			switch(place)
			{
				case 1:
					return (correct ? getHappyLeftFrontAnimation() : getNonoStepAnimation());
				case 2:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 3:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 6:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 7:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 8:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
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
			// Place 5 detaches the animal from its parent before animating, place 8 uses the
			// chimney clips, and places 2, 6 and 7 fall to the default.
			switch(place)
			{
				case 1:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 3:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 4:
					return (correct ? getHappyStepAnimation() : getNonoStepAnimation());
				case 5:
					return (correct ? getHappyLoseParentAnimation() : getNonoLoseParentAnimation());
				case 8:
					return (correct ? getLisaHappyChimneyAnimation() : getLisaNonoChimneyAnimation());
				default:
					return (correct ? getHappyAnimation() : getNonoAnimation());
			}
		}


		#region ANIMATIONS

		private AnimalAnimation getHappyAnimation()
		{
			// Each builder creates a new AnimalAnimation on every call, from a clip name, a
			// Vector3 array and a float; the step, water and chimney builders pass a null array
			// and 0.
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(0, 0.8f, 0)}, 1.5f);
		}

		private AnimalAnimation getHappyLittleLeftAnimation()
		{
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(-1.25f, 0, 0)}, 1f);
		}

		private AnimalAnimation getHappyLeftAnimation()
		{
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(-1f, 0, 0), new Vector3(-1.5f, 0, 0), new Vector3(-1.75f, 0, 0), new Vector3(-1.9f, 0, 0), new Vector3(-2f, 0, 0)}, 2.5f);
		}
		
		private AnimalAnimation getHappyLeftFrontAnimation()
		{
			// Same x path as getHappyLeftAnimation, but from the third point onward z is -5.
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(-1f, 0, 0), new Vector3(-1.5f, 0, -5), new Vector3(-1.75f, 0, -5), new Vector3(-1.9f, 0, -5), new Vector3(-2f, 0, -5)}, 2.5f);
		}
		
		private AnimalAnimation getHappyIgloo()
		{
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(1, 0.1f, 0), new Vector3(1.5f, 0.2f, -5), new Vector3(1.75f, 0.1f, -5), new Vector3(1.9f, 0, -5), new Vector3(2f, 0, -5)}, 2.5f);
		}
		
		private AnimalAnimation getHappyRightAnimation()
		{
			return new AnimalAnimation("happy", new Vector3[]{new Vector3(0, 0, 0), new Vector3(1.2f, 0, 0)}, 1.5f);
		}
		
		private AnimalAnimation getNonoAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(0, 0.7f, 0), new Vector3(0, 0.8f, 0), new Vector3(0, 0.8f, 0), new Vector3(0, 0.8f, 0), new Vector3(0, 0.7f, 0), new Vector3(0, 0, 0)}, 6f);
		}
		
		private AnimalAnimation getNonoLeftAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(-0.8f, 0, 0), new Vector3(-0.9f, 0, 0), new Vector3(-1f, 0, 0), new Vector3(-1f, 0, 0), new Vector3(-0.9f, 0, 0), new Vector3(0, 0, 0)}, 6f);
		}
		
		private AnimalAnimation getNonoRightAnimation()
		{
			return new AnimalAnimation("nono", new Vector3[]{new Vector3(0, 0, 0), new Vector3(0.8f, 0, 0), new Vector3(0.9f, 0, 0), new Vector3(1f, 0, 0), new Vector3(1f, 0, 0), new Vector3(0.9f, 0, 0), new Vector3(0, 0, 0)}, 6f);
		}

		private AnimalAnimation getCactusAnimation()
		{
			return new AnimalAnimation("cactus", new Vector3[]{new Vector3(0, 0, 0), new Vector3(0, 0, 0)}, 4);
		}

		private AnimalAnimation getSnowAnimation()
		{
			return new AnimalAnimation("snow", null, 0);
		}

		private AnimalAnimation getWaterHappyAnimation()
		{
			return new AnimalAnimation("outOfWaterHappy", null, 0);
		}

		private AnimalAnimation getWaterNoNoAnimation()
		{
			// Returns the named clip only while nonoFirstTime is false; later calls return an
			// animation with no clip name.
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
                // The first nono step also shifts the first child 1.15 units right in local space,
                // once per reset of nonoFirstTime.
                updateCollider();

                nonoFirstTime = true;
                return new AnimalAnimation("nonoStep", null, 0);
            }
            else
            {
                // Later wrong choices get the plain "nono" clip instead of "nonoStep".
                return new AnimalAnimation("nono", null, 0);
            }
		}

		private AnimalAnimation getNonoLoseParentAnimation()
		{
			// Unity's parent setter keeps the world position, so the animal stays where it is but
			// no longer follows its old parent; this happens for a correct choice too.
			transform.parent = null;
			return new AnimalAnimation("nono", null, 0);
		}

		private AnimalAnimation getHappyLoseParentAnimation()
		{
			transform.parent = null;
			return new AnimalAnimation("happy", null, 0);
		}

		private AnimalAnimation getLisaHappyChimneyAnimation()
		{
			return new AnimalAnimation("happyChimney", null, 0);
		}

		private AnimalAnimation getLisaNonoChimneyAnimation()
		{
			return new AnimalAnimation("nonoChimney", null, 0);
		}

		void updateCollider()
		{
            // Needs at least one child transform.
            Transform animationTransform = transform.GetChild(0);
            animationTransform.localPosition += new Vector3(1.15f, 0, 0);
        }

        public void ResetNono()
        { 
            // Lets the next wrong choice at a step or water place play its one-off clip again.
            nonoFirstTime = false;
        }

		#endregion
	}
}
