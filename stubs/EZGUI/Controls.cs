// Stands in for the sprite-GUI toolkit's controls: buttons, radio buttons, progress bars, sliders, text fields.
using UnityEngine;
using System.Collections.Generic;

public interface IUIObject
{
	GameObject gameObject { get; }
	Transform transform { get; }
}

public interface IKeyFocusable
{
}

public struct POINTER_INFO
{
	public enum INPUT_EVENT { RELEASE, RELEASE_OFF }

	public INPUT_EVENT evt;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

/// <summary>A control: a sprite that can be touched (Renderer and Collider).</summary>
[RequireComponent(typeof(Renderer))]
[RequireComponent(typeof(BoxCollider))]
public class UIControl : AutoSprite, IUIObject
{
	public bool controlIsEnabled = true;
}

public class UIButton : UIControl
{
}

public class UIRadioBtn : UIControl
{
	public bool Value;
}

public class UIProgressBar : UIControl
{
	public float width = 1f;
	float value;

	/// <summary>Filled fraction, 0..1.</summary>
	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}

/// <summary>The slider's knob, a child object of the slider.</summary>
public class UIScrollKnob : UIControl
{
	public UISlider GetSlider()
	{
		return transform.parent == null ? null : transform.parent.GetComponent<UISlider>();
	}
}

public class UISlider : UIControl
{
	float value;
	EZInputDelegate inputDelegates;

	/// <summary>Knob position, 0..1.</summary>
	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegates += del;
	}

	/// <summary>The child knob; made on first use when the slider has none.</summary>
	public UIScrollKnob Knob
	{
		get
		{
			UIScrollKnob knob = GetComponentInChildren<UIScrollKnob>();
			if (knob == null)
			{
				GameObject go = new GameObject("Knob");
				go.transform.parent = transform;
				knob = go.AddComponent<UIScrollKnob>();
			}
			return knob;
		}
	}

	/// <summary>Host: drags the knob to a value and releases it there.</summary>
	public void DragTo(float newValue)
	{
		Value = newValue;
		POINTER_INFO info = new POINTER_INFO();
		info.evt = POINTER_INFO.INPUT_EVENT.RELEASE;
		info.targetObj = Knob;
		if (inputDelegates != null)
			inputDelegates(ref info);
	}
}

public class UITextField : UIControl, IKeyFocusable
{
	public delegate string ValidationDelegate(UITextField field, string text, ref int insertion);
	public delegate void FocusDelegate(UITextField field);
	public delegate void CommitDelegate(IKeyFocusable control);

	public event CommitDelegate OnFocusLost;

	string content = "";
	ValidationDelegate validationDelegates;
	FocusDelegate focusDelegates;
	CommitDelegate commitDelegates;

	public string Content
	{
		get { return content; }
	}

	public void AddValidationDelegate(ValidationDelegate del) { validationDelegates += del; }
	public void AddFocusDelegate(FocusDelegate del) { focusDelegates += del; }
	public void AddCommitDelegate(CommitDelegate del) { commitDelegates += del; }

	/// <summary>Sets the text through the validation delegates (each gets what the previous returned).</summary>
	public void SetInputText(string text, ref int insert)
	{
		text = text ?? "";
		if (validationDelegates != null)
		{
			foreach (ValidationDelegate v in validationDelegates.GetInvocationList())
				text = v(this, text, ref insert) ?? "";
		}
		content = text;
	}

	/// <summary>Host: the field gets the keyboard focus.</summary>
	public void Focus()
	{
		if (focusDelegates != null)
			focusDelegates(this);
	}

	/// <summary>Host: each character is appended to the content through SetInputText.</summary>
	public void Type(string text)
	{
		foreach (char c in text)
		{
			int caret = content.Length + 1;
			SetInputText(content + c, ref caret);
		}
	}

	/// <summary>Host: the player commits the text (Return on the keyboard).</summary>
	public void Commit()
	{
		if (commitDelegates != null)
			commitDelegates(this);
	}

	/// <summary>Host: the field loses the keyboard focus.</summary>
	public void LoseFocus()
	{
		if (OnFocusLost != null)
			OnFocusLost(this);
	}
}
