/*
 * Copies sortingOrder onto this object's renderer at start, and every frame when bEveryFrame is
 * set.
 */
using UnityEngine;


public class RenderSortingOrder : MonoBehaviour 
{
	public int sortingOrder;
	public bool bEveryFrame;

	void Start () 
	{
		SetSortingOrder();
	}

	void Update () 
	{
		if(bEveryFrame)
			SetSortingOrder();
	}
	
	void SetSortingOrder()
	{
		if(renderer != null)
			renderer.sortingOrder = sortingOrder;
	}
}
