using UnityEngine;

public class BackgroundPrefab : MonoBehaviour {

	public Vector2 size;
	public Renderer[] bgRenderer;
	public SpriteRenderer[] arSpriteRenderer;

	[SerializeField]
	protected Material[] arMaterial;
	[HideInInspector]
	[SerializeField]
	protected string[] bgTextureName;
	[SerializeField]
	[HideInInspector]
	protected string[] arSpriteName;

	/// <summary>
	/// bgTextureName must line up with arMaterial, and arSpriteName with arSpriteRenderer, index
	/// for index.
	/// </summary>
	public void LoadTextures()
	{
		if( arMaterial != null )
		{
			for( int i = 0 ; i < arMaterial.Length ; ++i )
			{
				arMaterial[i].mainTexture = SingletonMonoBehaviour<PoolManager>.Instance.Load( bgTextureName[i] ) as Texture2D;	//PT001000001
			}
		}
		if( arSpriteName != null )
		{
			for( int i = 0 ; i < arSpriteName.Length ; ++i )
			{
				arSpriteRenderer[i].sprite = SingletonMonoBehaviour<PoolManager>.Instance.Load( arSpriteName[i] ) as Sprite;	//PT001000001
			}
		}
	}
}
