using UnityEngine;

public class comFigureState : MonoBehaviour {
	public PlayMakerFSM	fsm;
	public UILabel		labelHaveToyName;
	public UILabel		labelDimmedToyName;
	public UILabel		labelLevel;
	public UILabel		labelFuel;
	public UISprite		sprFuelBackground;
	public UISprite		sprFuelGaugeBar;

	//fsm InitialData
	public int			characterKey;
	public int			levelKey;
	public int			fuels;
	public string		fuelUpdateTime;
	public bool			bHave;
}
