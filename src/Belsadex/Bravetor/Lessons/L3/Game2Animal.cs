/*
 * Caches the Animator on this object or its children in Awake, then turns happy, sad and
 * final-happy calls into Animator parameters.
 */
namespace Belsadex.Bravetor.Lessons.L3
{
	using UnityEngine;

    public class Game2Animal : MonoBehaviour
	{
    private Animator _animator;

    public Character animalName;

    private void Awake()
    {
      _animator = GetComponentInChildren<Animator>();
    }

    public void happy()
    {
      _animator.SetTrigger("happy");
    }

    public void finalHappy()
    {
      // Unlike the one-shot happy and sad triggers, this bool stays set.
      _animator.SetBool("finalHappy", true);
    }

    public void sad()
    {
      _animator.SetTrigger("sad");
    }
  }
}
