/*
 * One cell in a unit list. Set fills its icons, and the cell can only be selected when it is given
 * a non-empty parameter text. Select and SetLeader keep one selected cell and one leader cell
 * through static fields on UnitListManager. Each turns off the previous cell's frame or leader
 * icon before marking this one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitListGrid : MonoBehaviour
{
	public int listUnitKey;
	[SerializeField]
	private Image imageGrid;
	[SerializeField]
	private Image imageIcon;
	[SerializeField]
	private Image ImageIconBack;
	[SerializeField]
	private Image imageLeader;
	[SerializeField]
	private Text textParam;
	private bool selectable;

	public void Set (int _listUnitKey, Sprite _spriteIcon, Sprite _spriteIconBack, string _textParam = "")
	{
		listUnitKey = _listUnitKey;
		imageIcon.sprite = _spriteIcon;
		ImageIconBack.sprite = _spriteIconBack;
		// With no text the cell stays unselectable and its icon is drawn black.
		if (_textParam != string.Empty) {
			textParam.text = _textParam;
			this.selectable = true;
		} else {
			imageIcon.color = Color.black;
		}
	}

	// オーダメイド選択
	public void Select ()
	{
		if (!selectable) {
			return;
		}

		// 以前選ばれたオーダメイドのアイコンを非表示
		if (UnitListManager.selectedUnitGrid != null) {
			// The previous cell's frame is hidden, so only one frame shows at a time.
			UnitListManager.selectedUnitGrid.SetSelectedFrame (false);
		}
		// 選ばれたオーダメイドのアイコンを表示
		UnitListManager.selectedUnitGrid = this;
		SetSelectedFrame (true);
	}

	private void SetSelectedFrame (bool _flag)
	{
		imageGrid.enabled = _flag;
	}

	// リーダー設定
	public void SetLeader ()
	{
		// 以前のリーダー設定を外す
		if (UnitListManager.leaderUnitGrid != null) {
			// The previous cell's leader icon is hidden, so only one cell shows the leader mark.
			UnitListManager.leaderUnitGrid.SetLeaderIcon (false);
		}
		// 選ばれたオーダメイドのリーダーアイコンを表示
		UnitListManager.leaderUnitGrid = this;
		SetLeaderIcon (true);
	}

	// リーダーアイコンを設定
	private void SetLeaderIcon (bool _flag)
	{
		imageLeader.enabled = _flag;
	}
}
