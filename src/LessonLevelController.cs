using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The lesson's "Learning Gear" (prefab Interface/LessonLevel/Learning Gear): shows the level
/// GameManager plays the lesson at and turns the gear one step each time the level changes.
/// </summary>
public class LessonLevelController : MonoBehaviour
{
	/// <summary>
	/// Degrees the gear turns per level; six levels make a full turn.
	/// </summary>
	public const float DEGREES_PER_LEVEL = 60f;

	public Text levelText;
	public Transform gear;
	public float turnTime = 0.5f;

	private int m_level;

	public int Level { get { return m_level; } }

	public void Init(int level)
	{
		m_level = level;
		gear.localEulerAngles = new Vector3(0f, 0f, -m_level * DEGREES_PER_LEVEL);
		ShowLevel();
	}

	public void LevelUp()
	{
		m_level++;
		Turn();
	}

	public void LevelDown()
	{
		m_level--;
		Turn();
	}

	private void Turn()
	{
		ShowLevel();
		gear.DOLocalRotate(new Vector3(0f, 0f, -m_level * DEGREES_PER_LEVEL), turnTime).SetEase(Ease.OutBack);
	}

	private void ShowLevel()
	{
		levelText.text = m_level.ToString();
	}
}
