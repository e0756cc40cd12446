/*
 * Holds scene references for one element's sprites, labels, button, selection and cooldown
 * objects, slider, animator and panel, plus a selection flag, an untyped extra slot and an effect
 * callback. Its Start and Update do nothing, so any behaviour comes from code that reads or sets
 * these fields.
 */
using UnityEngine;

public class InnerElementView : MonoBehaviour {

	public UISprite ItemBackground;
	public UISprite ItemIcon;
	public UISprite UnknownIcon;
	public UISprite CharacterIcon;
	public UILabel DetailLabel;
	public UILabel InformationLabel;

	public UIButton ItemButton;
	public bool IsSelected;

	public object Extra;

	//for Effect
	public Transform Effect;
	public delegate void EffectDelegate(System.Action a);
	public EffectDelegate ShowEffect;

	public UIWidget Container;
	public UILabel CoinLabel;
	public UILabel XPLabel;
	public UISprite Tick;
	public UISlider SliderBar;

	public GameObject Selected;
	public GameObject UnSelected;
	public GameObject Idle;
	public GameObject Cooldown;
	public Animator SpineAnimator;
	public UILabel CooldownLabel;

	public UIPanel Panel;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
