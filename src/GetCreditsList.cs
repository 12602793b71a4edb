/*
 * Builds the credits list at startup. For each entry in the DataTableManager credits table, it
 * clones resList under listRoot and fills the clone's first two child labels with the job and name
 * in the current language. It then passes the entry count to the scrolling panel, so the loop
 * length matches the list.
 */
using UnityEngine;

public class GetCreditsList : MonoBehaviour
{
	public GameObject resList;
	public UIGrid listRoot;
	public AutoScrollingPanel autoScollPanel;
	
	void Start () 
	{
		int count = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsCount();
		
		for (int i = 0; i < count; i++)
		{
			try
			{
				GameObject obj = Instantiate(resList) as GameObject;
				if (obj != null)
				{
					listRoot.AddChild(obj.transform);
					obj.transform.localScale = Vector3.one;
		
					// Only KOREA and ENGLISH set text; any other language leaves the labels as
					// they are in the template.
					switch((DefineBuddy.ToyRaceLanguage)DefineBuddy.DefineNetwork.m_Language)
					{
					case DefineBuddy.ToyRaceLanguage.KOREA:
						obj.transform.GetChild(0).GetComponent<UILabel>().text = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsInfo(i).m_Job;
						obj.transform.GetChild(1).GetComponent<UILabel>().text = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsInfo(i).m_Name;
						break;
						
					case DefineBuddy.ToyRaceLanguage.ENGLISH:
						obj.transform.GetChild(0).GetComponent<UILabel>().text = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsInfo(i).m_Job_ENG;
						obj.transform.GetChild(1).GetComponent<UILabel>().text = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsInfo(i).m_Name_ENG;
						break;
					}
				}
			}
			catch (System.Exception e)
			{
				// A failure on one entry is logged, and the loop goes on with the next entry.
				Debug.LogError(e);
			}
		}
		
		autoScollPanel.m_countCreditMembers = count;
	}
}
