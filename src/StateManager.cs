using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// ステートの登録と遷移を管理する
/// </summary>
public class StateManager<State>{
	/// <summary>
	/// ステートの停止用デリゲート
	/// </summary>
	public delegate void Action();
	
	private State state;		// ステートの番号
	public int step = 0;	// 状態のステップ数

	/// <summary>
	/// ステートをキーにキーへのディクショナリー
	/// </summary>
	private Dictionary<State, int> keyDic = new Dictionary<State, int>();

	/// <summary>
	/// キーをキーにステートへのディクショナリー
	/// </summary>
	private Dictionary<int, State> stateDic = new Dictionary<int, State>();

	/// <summary>
	/// キーをキーにアクションへのディクショナリー
	/// </summary>
	private Dictionary<int, Action> actDic = new Dictionary<int, Action>();

	/// <summary>
	/// 現在のキー
	/// </summary>
	private int key = -1;

	/// <summary>
	/// ウェイト用
	/// </summary>
	public float wait = 0f;
	
	/// <summary>
	/// ステートの追加
	/// </summary>
	public void Add( State _state, Action _act ){
		// Keys follow insertion order 0, 1, 2…, which is the order NextState walks. Adding a state
		// twice throws after its action is stored.
		actDic.Add(   actDic.Count, _act );
		keyDic.Add(  _state, keyDic.Count );
		stateDic.Add( keyDic.Count - 1,  _state );
	}

	/// <summary>
	/// ステートの実行
	/// </summary>
	public void Execute(){
		// key starts at -1, so a move must come before the first Execute.
		actDic[key]();
	}

	/// <summary>
	/// 次のステートに進む
	/// </summary>
	public void NextState(){
		++key;
		step = 0;
		// Only NextState resets step; SetState keeps it, as a caller may set the step first.
		// NextStateAfterClick changes key alone, so GetState can lag.
		state = stateDic[key];
	}

	/// <summary>
	/// 指定した時間が経過したら、次のステートに進む
	/// </summary>
	public void NextStateAfterWait(){
		// Call once per frame with wait set beforehand. For example, wait 1.5 advances after about
		// 1.5 seconds of frames.
		wait -= Time.deltaTime;

		if ( wait <= 0 ) {
			wait = 0;
			NextState();
		}
	}

	/// <summary>
	/// マウスをクリックしたら、次のステートに進む
	/// </summary>
	public void NextStateAfterClick( bool up = false ){
		// up false advances on press, up true on release.
		if ( Input.GetMouseButtonDown( 0 ) && !up) {
			++key;
		}
		
		if ( Input.GetMouseButtonUp( 0 ) && up ) {
			++key;
		}
	}
	
	/// <summary>
	/// 指定したステートに移る
	/// </summary>
	public void SetState(State _state){
		int old_key = key;
		// A failed TryGetValue sets key to 0, so the old key is restored. An unknown state changes
		// nothing.
		if( !keyDic.TryGetValue( _state, out key) )
		{
			key = old_key;
		}
		else
		{
			state = _state;
		}
	}

	/// <summary>
	/// 現在のステートを返す
	/// </summary>
	public State GetState(){
		return state;
	}
}
