/*
 * Declares data holders nested in gameSystem: a delegate type over GameLib, a container for
 * cursor-key and tilt input plus view-angle state, and a record pairing a number with two message
 * strings. Neither class has behavior beyond its constructor, so other code reads and writes the
 * public fields directly.
 */
using UnityEngine;

public partial class gameSystem {

/// <summary>
/// Inside gameSystem, the name Delegate resolves to this nested type rather than System.Delegate.
/// </summary>
private delegate void Delegate(GameLib app);

	public	class	KATAMUKI_KEY{
		public KATAMUKI			_katamuki_key_pos;				//カーソルがタッチしてる所の角度,カーソルキー入力の移動量
		public KATAMUKI			_katamuki_key_pos_old;
		public KATAMUKI			_katamuki_key_move_spd;
		public long				_katamuki_key;					//カーソルキー入力の値
		public int				_key_asobix;					//カーソルキー入力の遅延表現
		public int				_key_asobiy;
		
		public short			base_degx;	//見ている方角x
		public short			base_degy;	//見ている方角y
		public short			base_degz;	//見ている方角z
		
		public short			nor_degx;		//視点の移動角度の平常時の角度
		public short			nor_degy;		//視点の移動角度の平常時の角度
		public short			nor_degz;		//視点の移動角度の平常時の角度
		
		public short			now_degx;		//視点の移動角度の現在値
		public short			now_degy;		//視点の移動角度の現在値
		public short			now_degz;		//視点の移動角度の現在値
		
		public short			mv_degx;		//視点の移動角度
		public short			mv_degy;		//視点の移動角度
		public short			mv_degz;		//視点の移動角度
		
		public short			spd_degx;		//視点の移動角度の速度
		public short			spd_degy;		//視点の移動角度の速度
		public short			spd_degz;		//視点の移動角度の速度
		
		
		public short			_katamuki_power_right_left;				//左右のキー入力の強さ
		public short			_katamuki_power_up_down;				//上下のキー入力の強さ
		
		
		/// <summary>
		/// Allocates the three KATAMUKI fields so they are non-null after construction, while the
		/// integer and short fields start at zero.
		/// </summary>
		public KATAMUKI_KEY(){
			_katamuki_key_pos = new KATAMUKI();
			_katamuki_key_pos_old = new KATAMUKI();
			_katamuki_key_move_spd = new KATAMUKI();
		}
		
	};
	
public class MON_MSG{
	  public int		mon_no;
	  public string		like_msg;
	  public string		place_msg;
	
	  /// <summary>
	  /// Stores the arguments as given, with no null or range checks.
	  /// </summary>
	  public MON_MSG(int no,string msg1,string msg2){
		mon_no=no;
		like_msg=msg1;
		place_msg=msg2;
	  }
	};
}
