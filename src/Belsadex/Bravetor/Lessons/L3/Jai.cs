/*
 * Shows a speech bubble holding the toy passed to initJai. When updateToFrameAnimator receives
 * frame 87, the bubble appears with only that toy's object enabled. After 1.5 seconds hideBubble
 * sets the "finish" trigger and hides the bubble and all toys. The bubble flag keeps it from
 * reopening while it is shown.
 */
namespace Belsadex.Bravetor.Lessons.L3
{
	using UnityEngine;
	using Belsadex.Bravetor.Lessons.SI;

    public class Jai : MonoBehaviour
	{
    private const float TIME_BUBBLE = 1.5f;
    public GameObject bubbleObj;
    private bool bubble;
		private EToys mytoy;
		public GameObject bike, doll, teddy, ball, train;

		public void initJai(EToys t)
		{
			mytoy = t;
			GetComponent<Animator>().SetTrigger("animate");
			bubble = false;
		}
    private void updateToFrameAnimator(int numFrame)
    {
      // Repeated frame-87 calls do nothing until hideBubble resets bubble, so each showing
      // schedules exactly one hide.
      if (numFrame == 87 && !bubble)
      {
        bubble = true;
        StartCoroutine(Common.functionWithDelay(hideBubble, TIME_BUBBLE));
        bubbleObj.SetActive(true);
        fillBubble();
      }
    }

    private void hideBubble()
    {
			GetComponent<Animator>().SetTrigger("finish");
			bubbleObj.SetActive(false);
      bubble = false;
			disableAllToys();
    }

		private void disableAllToys()
		{
			bike.SetActive(false);
			doll.SetActive(false);
			teddy.SetActive(false);
			ball.SetActive(false);
			train.SetActive(false);
		}

    private void fillBubble()
    {
			// All toys are turned off first so only the matching one shows. A value outside these
			// five cases leaves the bubble empty.
			disableAllToys();
			switch (mytoy) {
				case EToys.ball:
					ball.SetActive(true);
					break;
				case EToys.bike:
					bike.SetActive(true);
					break;
				case EToys.teddy:
					teddy.SetActive(true);
					break;
				case EToys.train:
					train.SetActive(true);
					break;
				case EToys.doll:
					doll.SetActive(true);
					break;
			}
		}



  }
}
