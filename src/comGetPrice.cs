using UnityEngine;
using DefineBuddy;

public class comGetPrice : MonoBehaviour {
	
	#region parameters
	public UILabel label;
	#endregion
	
	/// <summary>
	/// The item ID minus 70000 is the IAP table index. A stored store price under the product ID is
	/// shown first, otherwise the table's US price.
	/// </summary>
	void GetPrice (int id) {
		if(label != null) {
			try
			{
				string productID = SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo((id - 70000)).m_ProductID;
				if(PlayerPrefs.HasKey(productID))
				{
					label.text = PlayerPrefs.GetString(productID);
				}
				else
				{
					DefineNetwork.sb.AppendFormat("US {0}", SingletonMonoBehaviour<DataTableManager>.Instance.GetIAPInfo((id - 70000)).m_PirceUS.ToString());
					label.text = DefineNetwork.sb.ToString();
					// The shared builder is emptied after each use so the next caller starts
					// blank.
					DefineNetwork.sb.Remove(0, DefineNetwork.sb.Length);
				}
			}
			catch(System.Exception)
			{
			}
		}
	}
}
