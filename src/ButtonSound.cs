/*
 * Loads the ok and cancel effects on Start and plays them for buttons; PlayAssignSe loads the
 * named clip under its own name on every call, then plays it.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
	void Start(){
		Sound.LoadSe("ok", "7");		// 起動時に鳴らす音ではないので何処かで読み込んでおきましょう
		Sound.LoadSe("cancel", "8");	// 起動時に鳴らす音ではないので何処かで読み込んでおきましょう
	}

	// OKボタンSE
	public void PlayOkSe()
	{
		Sound.PlaySe("ok", -1);
	}

	// 戻るボタンSE
	public void PlayCancelSe()
	{
		Sound.PlaySe("cancel", -1);
	}

	// ボタンSE
	public void PlayAssignSe( string _soundFileName )
	{
		Sound.LoadSe(_soundFileName, _soundFileName);	// 起動時に鳴らす音ではないので何処かで読み込んでおきましょう
		Sound.PlaySe(_soundFileName, -1);
	}

}
