using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class  ListBox : ScriptableObject
{
	
    #region Private Variables
    [HideInInspector]
    [SerializeField]
    private int _selected;
    [HideInInspector]
    [SerializeField]
    public GameEntry selectedEntry ;
    private int m_toolbarIndx;
    [SerializeField]
    [HideInInspector]
    private List<GameEntry> entryList = new List<GameEntry>();
    private Vector2 scrollPos = Vector2.zero;
    #endregion
 
	
    public void OnEnable()
    {
		hideFlags = HideFlags.HideAndDontSave;
    }
    public void SetHideFlags( HideFlags flag)
    {
		hideFlags = flag;
    }
	
    public void AddEntry(GameEntry entry)
    {
        entryList.Add(entry);
    }
 
    public void RemoveEntry(GameEntry EntryToRemove)
    {
        entryList.Remove(EntryToRemove);
    }
   
 
    public void LoadList(List<GameEntry> ListToLoad)
    {
        // Keeps the caller's list itself rather than a copy, so later changes show in both.
        entryList = ListToLoad;
    }
 
    public void Clear()
    {
        entryList.Clear();
    }
 
    public int GetSelected()
    {
        return _selected;
    }
 
    public void SetSelected(int sel)
    {
        _selected = sel;
    }
   
    public int GetListCount()
    {
        return entryList.Count;
    }
   
    public List<GameEntry> GetList()
    {
        return entryList;
    }
 
    /// <summary>
    /// Draws a toolbar header row, then one row per entry. A left click selects the row under the
    /// cursor, and selectedEntry follows the selection as the rows draw.
    /// </summary>
    public void Draw(Rect Area, float ItemWidth, float ItemHeight, Color BackgroundColor, Color SelectedItemColor,string[] strToolbar, bool flag = false )
    {

		// Rows start one ItemHeight down because the top row is left for the toolbar.
		float ypos= ItemHeight;
		float toolbar_xpox = 0f;
		
		// The view is 24 taller and 20 wider than Area.
		float ViewH = (Area.height + (4f)  + 20f );//　リストの高さ
		float ViewW = (Area.width + (20) );//　リストの幅
		
		Rect ScrollArea = new Rect(0, 0, ViewW , ViewH );//　サイズ
		
		// Content grows to fit the rows. For example, ItemWidth 80 with 3 labels gives BoxW 240,
		// so a 200-wide Area scrolls sideways. BoxH counts one extra row for the toolbar.
		float BoxW = (ItemWidth * (float)(strToolbar.Length ) );//　箱のサイズ
		float contentW = Area.width + (Area.width < BoxW ? (BoxW - Area.width ) : 0);//　箱のサイズ
		float BoxH = (ItemHeight * ( (float)( this.entryList.Count + 1)));//　箱のサイズ
		float contentH = Area.height + (Area.height < BoxH ? (BoxH - Area.height ) : 0);//　箱のサイズ
		
		Rect ContentArea = new Rect(0, 0, contentW , contentH + 8f ) ;//　領域
        
        GUI.color = BackgroundColor;
		// GUI.color already holds the full background colour, so the 0.3 alpha affects only the
		// row cells and the highlight.
		if( flag == true )
		{
			BackgroundColor.a = 0.3f;
			SelectedItemColor.a = 0.3f;
		}
		
		Area.height = ViewH ;
		Area.width = ViewW;
		GUILayout.BeginArea(Area,"");
        scrollPos = GUI.BeginScrollView(ScrollArea, scrollPos, ContentArea);
        GUI.Box(ContentArea, "");
        GUI.color=Color.white;



        // This point lies above and left of every row, so the selection does not change without a
        // left click.
        Vector2 MousePos = new Vector2(-99, -99);
        Event e = Event.current;
        if (e.type == EventType.MouseDown)
        {
            if (Event.current.button == 0)
	        {
				MousePos = e.mousePosition;
	        }
        }

		for(int i = 0 ; i < this.entryList.Count ;i++)
        {
			Rect Item = new Rect(0,ypos,BoxW ,ItemHeight  );
			if( Item.Contains(MousePos))
			{
				_selected= i;
			}
			this.entryList[i].Draw(0,ypos,ItemWidth,ItemHeight,i);
			toolbar_xpox = 0;

			for(int l = 0 ; l < strToolbar.Length ;l++)
        	{
				Rect toolbar = new Rect(toolbar_xpox,ypos,ItemWidth  ,ItemHeight );
				GUI.color = BackgroundColor;
				GUI.Box(toolbar,"");
				GUI.color=Color.white;
				toolbar_xpox += ItemWidth;
			}
			
			// If _selected is outside the list, no row matches and selectedEntry keeps its old
			// value.
			if (_selected == i)
            {
                selectedEntry = this.entryList[i];
                GUI.color=SelectedItemColor;
                GUI.Box(Item,"");
                GUI.color=Color.white;
            }
		
			
			ypos +=  ItemHeight ;
        }
        


 
        // Placed at the scroll offset so the toolbar stays at the top of the view and draws over
        // the rows.
        Rect ScrollToolbarBox = new Rect(0, (scrollPos.y - 1) , BoxW ,ItemHeight );
        GUI.Box(ScrollToolbarBox , "");

		m_toolbarIndx = GUI.Toolbar( ScrollToolbarBox, m_toolbarIndx, strToolbar);
	
        GUI.EndScrollView();
        GUILayout.EndArea();
		GUILayout.Space(24f);
    }

}
