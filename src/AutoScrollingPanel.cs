/*
 * Moves the attached UIPanel's transform upward at m_scrollSpeed units per second, starting just
 * below its clip region. Once it rises past a height set by m_countCreditMembers, it jumps back to
 * that start, so the content loops.
 */
using UnityEngine;

public class AutoScrollingPanel : MonoBehaviour 
{
	private Vector3 m_scrollPos = Vector3.zero;
	public float m_scrollSpeed = 25f;
	
	private Transform m_trs;
	private UIPanel m_panel;
	
	private float m_panelHeight;
	private float m_startHeight;
	private float m_scrollHeight;
	
	void Start()
	{
		m_trs = transform;
		m_panel = GetComponent<UIPanel>();
		
		m_panelHeight = m_trs.localPosition.y;
		// The start is the clip region's height plus 20 units below zero, so the content begins
		// out of view.
		m_startHeight = -m_panel.baseClipRegion.w - 20;
		
		m_scrollHeight = m_startHeight;
		m_scrollPos.Set(m_trs.localPosition.x, m_scrollHeight,
		                m_trs.localPosition.z);
		m_trs.localPosition = m_scrollPos;
	}
	
	void Update()
	{
		ScrollPanel();
	}
	
	public int m_countCreditMembers = 0;
	
	void ScrollPanel()
	{
		m_scrollHeight += Time.deltaTime * m_scrollSpeed;
		
		m_scrollPos.Set(m_trs.localPosition.x, m_scrollHeight,
		                m_trs.localPosition.z);
		m_trs.localPosition = m_scrollPos;
		
		// we have to fetch count of the credit list when game starts.
		if (m_trs.localPosition.y >= m_panelHeight + (m_countCreditMembers + 5) * 100)
		{
			// With 10 credit members, the reset happens once y reaches the original y plus (10 +
			// 5) * 100 = 1500.
			m_scrollPos.Set(m_trs.localPosition.x, m_startHeight,
			                m_trs.localPosition.z);
			m_trs.localPosition = m_scrollPos;
			
			// The accumulator is reset as well; otherwise the next frame would restore the old
			// height.
			m_scrollHeight = m_startHeight;
		}
	}
}
