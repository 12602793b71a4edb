using UnityEngine;

/// <summary>
/// Credits list that scrolls upward on a loop; rows are spaced 100 units apart.
/// </summary>
public class SetupCredits : MonoBehaviour
{

    public GameObject m_resCredit;

    Transform trs;
    UIPanel mPanel;
    float mPanelHeight;
    int mCountCreditMembers;
    float mStartHeight;
    float scrollHeight;
    public float m_scrollSpeed = 25.0f;
    Vector3 mPos = Vector3.zero;
    Vector3 mScrollPos = Vector3.zero;

    void Start()
    {
        trs = transform;
        mPanel = GetComponent<UIPanel>();
        mPanelHeight = trs.localPosition.y;
        mCountCreditMembers = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsCount();
        // Start just below the clip region: a 600 high clip gives -320.
        mStartHeight = -mPanel.baseClipRegion.w * 0.5f - 20.0f;
        scrollHeight = mStartHeight;
        CreateCredits();
    }

    void Update()
    {
        ScrollCreditsPanel();
    }

    void ScrollCreditsPanel()
    {
        scrollHeight = scrollHeight + Time.deltaTime * m_scrollSpeed;
        mScrollPos.Set(trs.localPosition.x, scrollHeight, trs.localPosition.z);
        trs.localPosition = mScrollPos;

        // Wraps once the panel has moved past all rows plus five extra rows; with 10 members that
        // is 1500 above the start height.
        if (trs.localPosition.y >= mPanelHeight + (mCountCreditMembers + 5) * 100.0f)
        {
            mScrollPos.Set(trs.localPosition.x, mPanelHeight, trs.localPosition.z);
            trs.localPosition = mScrollPos;
            scrollHeight = mStartHeight;
        }
    }

    void CreateCredits()
    {
        for (int i = 0; i < mCountCreditMembers; i++)
        {
            string name = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsInfo(i).m_Name;
            string job = SingletonMonoBehaviour<DataTableManager>.Instance.GetCreditsInfo(i).m_Job;
            // Each row is placed 100 units lower than the one before, starting at mStartHeight.
            mPos.Set(0, mStartHeight - (100.0f) * i, 0);
            CreateCreditMember(m_resCredit, name, job, mPos);
        }
    }

    void CreateCreditMember(GameObject res, string name, string job, Vector3 pos)
    {
        GameObject newObj = Instantiate(res) as GameObject;
        newObj.transform.parent = trs;
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localRotation = Quaternion.identity;
        newObj.transform.localScale = Vector3.one;
        // Copy the panel's layer so the camera that draws the panel also draws the rows.
        newObj.gameObject.layer = gameObject.layer;

        // Local position is set after parenting so it is relative to the panel.
        newObj.transform.localPosition = pos;

        CreditMemberState ms = newObj.GetComponent<CreditMemberState>();
        ms.m_labelName.text = name;
        ms.m_labelJob.text = job;
    }
}
