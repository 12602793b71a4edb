/*
 * Drives an Animation from dummy.playRocket, checked on each CheckPlay call: a rising flag shows
 * the objects and plays the start clip, idle replays while on, and a falling flag plays the end
 * clip.
 */
using UnityEngine;

public class BlastObject : CharacterRocket {
	public GameObject[] objects;
	
	private Animation aniObj;
	private bool off = true;
	public string startAniName = string.Empty;
	public string idleAniName = string.Empty;
	public string endAniName = string.Empty;
	
	protected override void Awake() {
		base.Awake();
		aniObj = GetComponent<Animation>();
		// Starting false makes an initially true flag count as a change.
		prevPlay = false;
	}
	
	protected override void CheckPlay() {
		bool curPlay = dummy.playRocket;
		if ( prevPlay && !aniObj.isPlaying )	aniObj.Play( idleAniName );
		
		if ( prevPlay != curPlay ) {
			if ( curPlay ) {
				if ( off && objects != null ) {
					off = false;
					for ( int i=0; i<objects.Length; i++ ) objects[i].SetActive( true );
				}
				aniObj.Play( startAniName );
				prevPlay = true;
			}
			else {
				aniObj.Play( endAniName );
				prevPlay = false;
			}
		}
		
		// Hides the objects only after the end clip stops; off keeps this from repeating.
		if ( !prevPlay && !aniObj.isPlaying && !off ) {
			if ( objects != null ) {
				off = true;
				for ( int i=0; i<objects.Length; i++ ) objects[i].SetActive( false );
			}
		}
	}
	
	void OnDestroy() {
		aniObj = null;
	}
}
