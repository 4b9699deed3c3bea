/*
 * Keeps one GlobalManager across scene loads and holds static game state. In Awake, a copy other
 * than the instance the base class finds destroys only its component; the found one survives scene
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class GlobalManager : SingletonMonoBehaviour<GlobalManager>
{
	public static GAME_MODE gameMode;
	public static ResultData resultData		= null;
	public static int cubeNum = -1;
	
	public void Awake(){
		// コピー(自分以外のインスタンス)が存在していないか調べる
		if( this != SingletonMonoBehaviour<GlobalManager>.Instance ) {
         //コピー(自分以外のインスタンス)が見つかったため、
         //自分自身を消去する
			Destroy(this);

         //以降の処理をコピー(自分以外のインスタンス)が続ける。
         //自分を消去する処理が実行されているため、
         //インスタンス自身の削除のコストがなくなる。
			return;
		}

      //自分がコピー(自分以外のインスタンス)でなければ、
      //以降の処理が続けて実行される。

		// シーンをまたいでも呼び出したゲームオブジェクトを維持
		DontDestroyOnLoad(gameObject);
	}
	

}
