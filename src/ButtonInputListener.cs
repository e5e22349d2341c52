/*
 * Turns gamepad button presses, Return and Escape into static events, and shows or hides on-screen
 * hints for the pad buttons A, LB, X and B. Other code binds one handler per button through
 * SetButtonDelegate, which replaces any earlier handler, shows that button's hint group with its
 * text and turns on the shared gradient. RemoveButtonDelegate clears one button or all of them.
 * All state is static and is filled in Awake, so the set and remove calls work only after an
 * instance has run Awake.
 */
using UnityEngine;
using System;

public class ButtonInputListener : MonoBehaviour
{
    /// <summary>
    /// While true, Update ignores the pad buttons and Return, but the Escape event still fires.
    /// </summary>
    public static bool blockInput = false;
	
	public delegate void BtnHandler();
	
	public static event BtnHandler On_A_Pressed;
	public static event BtnHandler On_B_Pressed;
	public static event BtnHandler On_LB_Pressed;
	public static event BtnHandler On_RB_Pressed;
	public static event BtnHandler On_X_Pressed;
	public static event BtnHandler On_Start_Pressed;
	public static event BtnHandler On_Esc_Pressed;
	public static event BtnHandler On_Return_Pressed;

	/// <summary>
	/// Hint groups and their labels are looked up once in Awake. They are static so the static set
	/// and remove methods can reach them.
	/// </summary>
	static Transform group_A;
	static SpriteText desc_A;
	static Transform group_LB;
	static SpriteText desc_LB;
	static Transform group_X;
	static SpriteText desc_X;
	static Transform group_B;
	static SpriteText desc_B;

	static Transform pad_buttons_desc;
	static GameObject gradientBcg;

	void Awake()
	{
		// Awake expects a child "PadButtonDesc" holding "Gradient" and the four groups with their
		// desc labels. A missing child gives a null from Find, and the next call on it throws.
		pad_buttons_desc = transform.Find("PadButtonDesc");
		gradientBcg = pad_buttons_desc.Find("Gradient").gameObject;

		group_A  = pad_buttons_desc.Find("Group_A");
		desc_A = group_A.Find("A_desc").GetComponent<SpriteText>();
		group_LB = pad_buttons_desc.Find("Group_LB");
		desc_LB = group_LB.Find("LB_desc").GetComponent<SpriteText>();
		group_X = pad_buttons_desc.Find("Group_X");
		desc_X = group_X.Find("X_desc").GetComponent<SpriteText>();
		group_B = pad_buttons_desc.Find("Group_B");
		desc_B = group_B.Find("B_desc").GetComponent<SpriteText>();
	}
	
	void Start()
	{
		// Clearing every handler here also wipes any handler that another script bound before this
		// Start ran, for example in its own Awake.
		RemoveButtonDelegate();
		BringButtonsDesc();
	}

	void BringButtonsDesc()
	{
		// if there are no controllers send buttons out of view
		if (Input.GetJoystickNames().Length == 0)
		{
			// With no joystick names reported, the hints are moved 100 units along local x. A
			// later pad press moves them back.
			pad_buttons_desc.localPosition = Vector3.right * 100;
		}
		else
		{
			pad_buttons_desc.localPosition = Vector3.zero;
		}
	}

	void Update()
	{
		// The else-if chain fires at most one of these events per frame. If several go down
		// together, the first in the order A, B, X, LB, RB, Start, Return wins.
		if (Input.anyKeyDown && !blockInput)
		{
			if (Input.GetKeyDown(KeyCode.JoystickButton0))
			{
				// Every pad press resets the hints to the local origin, so they show even if no
				// joystick was listed at Start. Return does not move them.
				pad_buttons_desc.localPosition = Vector3.zero;

				if (On_A_Pressed != null)
				{
					On_A_Pressed();
				}
			}
			else if (Input.GetKeyDown(KeyCode.JoystickButton1))
			{
				pad_buttons_desc.localPosition = Vector3.zero;

				if (On_B_Pressed != null)
				{
					On_B_Pressed();
				}
			}
			else if (Input.GetKeyDown(KeyCode.JoystickButton2))
			{
				pad_buttons_desc.localPosition = Vector3.zero;

				if (On_X_Pressed != null)
				{
					On_X_Pressed();
				}
			}
			else if (Input.GetKeyDown(KeyCode.JoystickButton4))
			{
				pad_buttons_desc.localPosition = Vector3.zero;

				if (On_LB_Pressed != null)
				{
					On_LB_Pressed();
				}
			}
			else if (Input.GetKeyDown(KeyCode.JoystickButton5))
			{
				pad_buttons_desc.localPosition = Vector3.zero;

				if (On_RB_Pressed != null)
				{
					On_RB_Pressed();
				}
			}
			else if (Input.GetKeyDown(KeyCode.JoystickButton7))
			{
				pad_buttons_desc.localPosition = Vector3.zero;

				if (On_Start_Pressed != null)
				{
					On_Start_Pressed();
				}
			}
			else if (Input.GetKeyDown(KeyCode.Return))
			{
				if (On_Return_Pressed != null)
				{
					On_Return_Pressed();
				}
			}
		}

		// Escape fires on key release and sits outside the blockInput check, so it cannot be
		// blocked.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (On_Esc_Pressed != null)
			{
				On_Esc_Pressed();
			}
		}
	}

	/// <summary>
	/// Assignment replaces the handler rather than adding to it. RB, Esc, Start and Return have no
	/// hint group, so description is ignored for them. A null inputDelegate clears the event but
	/// still shows the group.
	/// </summary>
	public static void SetButtonDelegate(BtnHandler inputDelegate, BtnType type, string description = "")
	{
		switch (type)
		{
			case BtnType.A:
				On_A_Pressed = inputDelegate;
				group_A.gameObject.SetActive(true);
				desc_A.Text = description;
				if (!gradientBcg.activeInHierarchy)
					gradientBcg.SetActive(true);
				break;
			case BtnType.LB:
				On_LB_Pressed = inputDelegate;
				group_LB.gameObject.SetActive(true);
				desc_LB.Text = description;
				if (!gradientBcg.activeInHierarchy)
					gradientBcg.SetActive(true);
				break;
			case BtnType.RB:
				On_RB_Pressed = inputDelegate;
				break;
			case BtnType.X:
				On_X_Pressed = inputDelegate;
				group_X.gameObject.SetActive(true);
				desc_X.Text = description;
				if (!gradientBcg.activeInHierarchy)
					gradientBcg.SetActive(true);
				break;
			case BtnType.B:
				On_B_Pressed = inputDelegate;
				group_B.gameObject.SetActive(true);
				if (!gradientBcg.activeInHierarchy)
					gradientBcg.SetActive(true);
				desc_B.Text = description;
				break;
			case BtnType.Esc:
				On_Esc_Pressed = inputDelegate;
				break;
			case BtnType.Start:
				On_Start_Pressed = inputDelegate;
				break;
            case BtnType.Return:
                On_Return_Pressed = inputDelegate;
                break;
		}
	}
	
	public static void RemoveButtonDelegate(BtnType type)
	{
		switch (type)
		{
			case BtnType.A:
				On_A_Pressed = null;
				group_A.gameObject.SetActive(false);
				break;
			case BtnType.LB:
				On_LB_Pressed = null;
				group_LB.gameObject.SetActive(false);
				break;
			case BtnType.RB:
				On_RB_Pressed = null;
				break;
			case BtnType.X:
				On_X_Pressed = null;
				group_X.gameObject.SetActive(false);
				break;
			case BtnType.B:
				On_B_Pressed = null;
				group_B.gameObject.SetActive(false);
				break;
			case BtnType.Start:
				On_Start_Pressed = null;
				break;
			case BtnType.Esc:
				On_Esc_Pressed = null;
				break;
			case BtnType.Return:
				On_Return_Pressed = null;
				break;
		}
	}
	
	public static void RemoveButtonDelegate()
	{
		// Every BtnType value is passed through. A value with no case in the switch does nothing.
		foreach (BtnType btn in System.Enum.GetValues(typeof(BtnType)))
		{
			RemoveButtonDelegate(btn);
		}
		// The gradient is hidden only here. Removing buttons one by one leaves it visible even
		// after the last one is gone.
		gradientBcg.SetActive(false);
	}
}
