/*
 * Two plain data holders nested in gameSystem: GameWork keeps input readings and the current
 * screen mode, and ObjAniReq carries the settings for one animation playback request.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;


public partial class gameSystem{
	//************************************************
	//　ゲームワーク関連
	//************************************************
	public class GameWork{
		public long	analog_key_dir_flg, analog_key_dir_flg_old;	//8方向アナログキー
		public int	analog_key_dir_idx, analog_key_dir_idx_old;
		public int	key_deg;			// ゲーム内Appが検出した角度。最終検出値を格納しておく
		public int	key_dis;
		public int	analog_gage_x, analog_gage_y, analog_gage_x_w, analog_gage_y_w;	//アナログゲージ表示用
		public string	msg;		// 8方向アナログキー用文字列
		public long	 key_buff, key, key_trg, key_cnter, key_cnt;
		/// <summary>
		/// The constructor leaves this unset, so it starts at 0, the title screen.
		/// </summary>
		public int	 gameMode;	// 0:タイトル画面、　1:ゲーム画面、2:ハイスコア画面
		public long	 up_key;
		/// <summary>
		/// Only the analog fields are set here; every other field keeps its C# default, zero for
		/// numbers and null for msg.
		/// </summary>
		public GameWork(){
			analog_key_dir_flg      = 0; analog_key_dir_flg_old = 0;	//8方向アナログキー
			analog_key_dir_idx      = 0; analog_key_dir_idx_old = 0;
			analog_gage_x           = analog_gage_y = 0;
			analog_gage_x_w = analog_gage_y_w = 0;
		}
	};
	//************************************************
	//　動画通信用ワーク
	//************************************************
	public class ObjAniReq{
		public int		obj_idx;		// 管理オブジェクト番号
		public int		mode;			// 再生モード
		public int   	wait;			// 待ちフレーム
		public float fade_time;	// フェードタイム
		public string ani_name;		// 使用するファイル名
		/// <summary>
		/// The constructor is empty, so a new request starts with zero numbers and a null ani_name
		/// until the caller fills them.
		/// </summary>
		public ObjAniReq(){
		}
	};
}
