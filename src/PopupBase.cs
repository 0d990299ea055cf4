/*
 * Base class for popups. Enabling a popup fires its Animator's "open" trigger, PlayCloseAnimation
 * fires "close", and OnCompleteCloseAnimation hands the popup back to UIManager.EndClose.
 * Subclasses override the remaining virtual hooks.
 */
using UnityEngine;

public class PopupBase : MonoBehaviour
{
	public Animator m_anim_popup;

	/// <summary>
	/// Falls back to an Animator on the same GameObject when none is assigned.
	/// </summary>
	protected virtual void Awake ()
	{
		if (m_anim_popup == null)
			m_anim_popup = GetComponent<Animator> ();
	}
		
	protected virtual void OnEnable()
	{
		m_anim_popup.SetTrigger ("open");
	}
	public virtual void Close()
	{
	}

	public virtual void PlayCloseAnimation()
	{
		m_anim_popup.SetTrigger ("close");
	}

	public virtual void AndroidBackKey()
	{

	}

	public virtual void OnCompleteOpenAnimation()
	{

	}
	public virtual void OnCompleteCloseAnimation()
	{
		MonoSingleTon<UIManager>.Instance.EndClose (this);
	}
}
