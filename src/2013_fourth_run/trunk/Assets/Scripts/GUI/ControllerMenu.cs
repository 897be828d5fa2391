using UnityEngine;

/// <summary>
/// Gamepad (MOGA) navigation of a menu. The menu's buttons sit on a grid of rows (top to bottom) and columns (left to right);
/// the current one is shown pressed (PressAndHold) and A clicks it (Click). A move runs on from cell to cell, round the
/// edges, over empty cells and hidden buttons, and where a GridItem sends it, until it comes to a button or the tab changer.
/// On the tab changer a left/right push turns the tabs of the menu's TabbedPanel instead (UpdateTabs).
/// </summary>
public class ControllerMenu
{
	private object[,] m_Elements;
	private int[,] m_Groups;
	private int m_Rows;
	private int m_Cols;

	private int m_CurrentRow = -1;
	private int m_CurrentCol = -1;
	private bool m_GroupChanged = false;

	private int m_TabChangerRow = -1;
	private int m_TabChangerCol = -1;
	private TabbedPanel m_TabbedPanel = null;
	private int m_TabAction = 0;	// -1 / +1: a push on the tab changer that UpdateTabs has still to apply

	public ControllerMenu(int rows, int cols)
	{
		m_Rows = rows;
		m_Cols = cols;
		m_Elements = new object[rows, cols];
		m_Groups = new int[rows, cols];
	}

	/// <summary>
	/// Rows (x) and columns (y) of the grid.
	/// </summary>
	public Vector2 Size
	{
		get { return new Vector2(m_Rows, m_Cols); }
	}

	public void SetObject(int row, int col, object element)
	{
		SetObject(row, col, element, 0);
	}

	/// <summary>
	/// Puts a button (GUIButton, GUILevelButton, GUISlider, ConsumableShopButton, ConsumableSocialButton) or a GridItem
	/// on a cell, in a group of elements.
	/// </summary>
	public void SetObject(int row, int col, object element, int group)
	{
		m_Elements[row, col] = element;
		m_Groups[row, col] = group;
	}

	/// <summary>
	/// The cell that turns the tabs.
	/// </summary>
	public void SetTabChanger(int row, int col)
	{
		m_TabChangerRow = row;
		m_TabChangerCol = col;
	}

	public void SetTabbedPanel(TabbedPanel tabbedPanel)
	{
		m_TabbedPanel = tabbedPanel;
	}

	public void SetInitialItem(int row, int col)
	{
		SetInitialItem(row, col, true);
	}

	/// <summary>
	/// Puts the cursor on a cell; pressAndHold shows its button selected at once.
	/// </summary>
	public void SetInitialItem(int row, int col, bool pressAndHold)
	{
		Release();
		m_CurrentRow = row;
		m_CurrentCol = col;
		if (pressAndHold)
		{
			PressAndHold();
		}
	}

	/// <summary>
	/// Selects a cell: the button left is released, the new one shown pressed.
	/// </summary>
	public void SetCurrentControllAt(int row, int col)
	{
		if (IsCategoryChangerSelected() && m_TabbedPanel != null && m_TabbedPanel.Tabs != null)
		{
			FadeOutTab(m_TabbedPanel.Tabs.CurrentTab);
		}
		Release();

		int lastGroup = CurrentElementsGroup();
		m_CurrentRow = row;
		m_CurrentCol = col;
		if (CurrentElementsGroup() != lastGroup)
		{
			m_GroupChanged = true;
		}

		if (IsCategoryChangerSelected() && m_TabbedPanel != null && m_TabbedPanel.Tabs != null)
		{
			FadeInTab(m_TabbedPanel.Tabs.CurrentTab);
		}
		PressAndHold();
	}

	public object CurrentElement()
	{
		if (m_CurrentRow < 0)
		{
			return null;
		}
		return m_Elements[m_CurrentRow, m_CurrentCol];
	}

	public int CurrentElementsGroup()
	{
		if (m_CurrentRow < 0)
		{
			return -1;
		}
		return m_Groups[m_CurrentRow, m_CurrentCol];
	}

	/// <summary>
	/// Whether the last move went into another group of elements.
	/// </summary>
	public bool GroupChanged()
	{
		return m_GroupChanged;
	}

	public bool IsCategoryChangerSelected()
	{
		return m_TabChangerRow >= 0 && m_CurrentRow == m_TabChangerRow && m_CurrentCol == m_TabChangerCol;
	}

	/// <summary>
	/// No button on the grid.
	/// </summary>
	public bool IsEmpty()
	{
		foreach (object element in m_Elements)
		{
			if (element != null && !(element is GridItem))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Forgets what the pad did last (a tab push not yet applied, a group change).
	/// </summary>
	public void ResetAction()
	{
		m_TabAction = 0;
		m_GroupChanged = false;
	}

	/// <summary>
	/// Reads the pad (the left or right stick) and moves the cursor.
	/// </summary>
	public void CheckNavigation()
	{
		m_GroupChanged = false;

		float horizontal = -(AndroidNative.GetXMotionTimed() + AndroidNative.GetX1MotionTimed());
		float vertical = -(AndroidNative.GetYMotionTimed() + AndroidNative.GetY1MotionTimed());

		if (Mathf.Abs(horizontal) >= AndroidNative.MOTION_MENU_NAVIGATION_MIN)
		{
			GoH(horizontal);
		}
		else if (Mathf.Abs(vertical) >= AndroidNative.MOTION_MENU_NAVIGATION_MIN)
		{
			GoV(vertical);
		}
	}

	/// <summary>
	/// A move to the right (dir > 0) or to the left; on the tab changer, a turn of the tabs.
	/// </summary>
	public void GoH(float dir)
	{
		if (IsCategoryChangerSelected())
		{
			m_TabAction = (dir > 0f) ? 1 : -1;
			return;
		}
		Go((dir > 0f) ? Direction.RIGHT : Direction.LEFT);
	}

	/// <summary>
	/// A move down (dir > 0) or up.
	/// </summary>
	public void GoV(float dir)
	{
		Go((dir > 0f) ? Direction.DOWN : Direction.UP);
	}

	/// <summary>
	/// Turns the tabs of the tabbed panel as the pad pushed on the tab changer.
	/// </summary>
	public void UpdateTabs(ref int category)
	{
		if (m_TabAction == 0 || m_TabbedPanel == null || m_TabbedPanel.Tabs == null)
		{
			return;
		}
		FadeOutTab(category);
		m_TabbedPanel.SetTab(category + m_TabAction);
		category = m_TabbedPanel.Tabs.CurrentTab;
		FadeInTab(category);
		m_TabAction = 0;
	}

	public void FadeInTab(int index)
	{
		if (m_TabbedPanel != null && m_TabbedPanel.Tabs != null)
		{
			m_TabbedPanel.Tabs.MogaFadeIn(index);
		}
	}

	public void FadeOutTab(int index)
	{
		if (m_TabbedPanel != null && m_TabbedPanel.Tabs != null)
		{
			m_TabbedPanel.Tabs.MogaFadeOut(index);
		}
	}

	public void Click()
	{
		GUIBaseClass button = ButtonOf(CurrentElement());
		if (button != null)
		{
			button.Click();
		}
	}

	public void PressAndHold()
	{
		object element = CurrentElement();
		GUIBaseClass button = ButtonOf(element);
		GUISlider slider = element as GUISlider;
		if (button != null)
		{
			button.PressAndHold();
		}
		else if (slider != null)
		{
			slider.PressAndHold();
		}
	}

	public void Release()
	{
		object element = CurrentElement();
		GUIBaseClass button = ButtonOf(element);
		GUISlider slider = element as GUISlider;
		if (button != null)
		{
			button.Release();
		}
		else if (slider != null)
		{
			slider.Release();
		}
	}

	// Runs from the current cell in a direction, round the edges, to the next button shown or the tab changer.
	// Back at the start, on a way that is closed (UNDEFINED) or round in a circle, the cursor stays.
	private void Go(Direction direction)
	{
		if (m_CurrentRow < 0)
		{
			return;
		}

		int row = m_CurrentRow;
		int col = m_CurrentCol;
		for (int steps = m_Rows * m_Cols * 4; steps > 0; --steps)
		{
			switch (direction)
			{
				case Direction.RIGHT:
					col = (col + 1) % m_Cols;
					break;
				case Direction.LEFT:
					col = (col + m_Cols - 1) % m_Cols;
					break;
				case Direction.DOWN:
					row = (row + 1) % m_Rows;
					break;
				case Direction.UP:
					row = (row + m_Rows - 1) % m_Rows;
					break;
				default:
					return;
			}

			if (row == m_CurrentRow && col == m_CurrentCol)
			{
				return;
			}

			object element = m_Elements[row, col];
			GridItem item = element as GridItem;
			if (item != null)
			{
				direction = item.Next(direction);
			}
			else if ((row == m_TabChangerRow && col == m_TabChangerCol) || IsShown(element))
			{
				SetCurrentControllAt(row, col);
				return;
			}
		}
	}

	// The game's button behind an element: GUIButton and GUILevelButton themselves, the GUIButton of a consumable.
	private static GUIBaseClass ButtonOf(object element)
	{
		if (element is ConsumableButtonBase)
		{
			return ((ConsumableButtonBase)element).m_Button;
		}
		return element as GUIBaseClass;
	}

	private static bool IsShown(object element)
	{
		GUIBaseClass button = ButtonOf(element);
		if (button != null)
		{
			return !button.IsHidden();
		}
		GUISlider slider = element as GUISlider;
		return slider != null && !slider.Hidden;
	}
}
