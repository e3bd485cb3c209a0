using UnityEngine;
using System.Collections;

/**
 * A base class for buttons.
 * Inherit from it and overwrite the 
 * OnClick method to implement
 * your own code when 
 * the button is clicked
 **/
public abstract class HUDIconButton : MonoBehaviour
{
	ButtonManager manager;
	public string element2D;
	public string clickSound;
	public string mouseOver;
	public Texture2D icon;
	public Texture2D mouseOverIcon;
	public Texture2D disabledIcon;
	public int layerID;
	public float depth;
	protected HUDIcon hudIcon;
	public float alpha {
		get { return hudIcon.alpha; }
		set {
			hudIcon.alpha = value;
		}
	}
	
	public bool _disabled = false;
	/// <summary>
	/// Toggling this changes the manager subscription, so it needs Awake to have found the manager.
	/// </summary>
	public bool disabled {
		get { return _disabled; }
		set {
			if(_disabled != value) {
				_disabled = value;
				if(_disabled) {
					manager.UnsubscribeButton(element2D);
				}
				else {
					manager.SubscribeButton(element2D, mouseOver, clickSound);
				}
			}
		}
	}
	
	void Awake() {
		gameObject.tag = "HUDIcon";
		// AddComponent runs HUDIcon.Awake immediately with no texture. The assignment below then
		// picks the material and enables the renderer.
		hudIcon = gameObject.AddComponent<HUDIcon>();
		hudIcon.layerID = layerID;
		hudIcon.element2DName = element2D;
		
		hudIcon.texture = icon;
		hudIcon.depth = depth;
		manager = GameObject.FindWithTag("ButtonManager").GetComponent<ButtonManager>();
	}	
	
	protected abstract void OnClick();
	
	IEnumerator Start() {
		if(!disabled) {
			manager.SubscribeButton(element2D, mouseOver, clickSound);
		}

		Initialize();

		// The texture is reassigned every frame, but the setter does nothing when it is unchanged.
		while(true) {
			if(disabled) {
				hudIcon.texture = disabledIcon;
			}
			else if(manager.IsSelected(element2D)) {
				WhileMouseOverInternal();
			}
			else {
				hudIcon.texture = icon;
			}
			if(manager.WasClicked(element2D)) {//OnClick need to be called from here(instead of when the mouse is actually clicked), so the before added HUD icons apper first(previously icons appear/hide[added icons]), e.g. the Hpbar  appearing before menu unfolds(and not the contrary,which causes ugly flickering)
				OnClick();
			}
		
			yield return null;
		}
	}

	private void WhileMouseOverInternal() {
		if(mouseOverIcon != null) hudIcon.texture = mouseOverIcon;
		WhileMouseOver();
	}
	/// <summary>
	/// dirty and useElement2D are set before UpdatePosition so the icon moves at once. The old name
	/// is kept so its subscription can be dropped.
	/// </summary>
	public void Relocate(string element2D) {
		string previousElement2D = this.element2D;
		hudIcon.dirty = true;
		hudIcon.useElement2D = true;
		hudIcon.element2DName = element2D;
		this.element2D = element2D;
		hudIcon.UpdatePosition();
		if(!disabled) {
			manager.UnsubscribeButton(previousElement2D);
			manager.SubscribeButton(element2D, mouseOver, clickSound);
		}
		
	}
	protected virtual void WhileMouseOver() { }	
	protected virtual void Initialize() { }
}
