/*
 * Extends a bundle activity with tracing settings: the bundle fields are read first, then the
 * top-level letter and, from activity_data, a brush size defaulting to 0 and a word key.
 */
using Belsadex.Bravetor.Model;
using System;

public class ActivityTraceable : ActivityWithBundle
{
	private string m_letter;
	public string Letter { get { return m_letter; } }

	float m_brushSize;
	public float BrushSize { get { return m_brushSize; } }

	string m_wordKey;
	public string WordKey { get { return m_wordKey; } }

	public ActivityTraceable(CategoryMgr mngr) : base(mngr) {}

	protected override void FillActivity(JSON js)
	{
		base.FillActivity(js);

		m_letter = js.ToString("letter", String.Empty);
		m_brushSize = js.ToJSON("activity_data").ToFloat("brushSize", 0);
		m_wordKey = js.ToJSON("activity_data").ToString("wordKey", String.Empty);
	}
}
