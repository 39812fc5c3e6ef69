using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public partial class gameSystem
{
	//------------------------------------------------------*
	//	セーブ領域の初期化									*
	//------------------------------------------------------*
	// Records are the files "savedata" + index under mem_path: 0 sys_save, 2 to 5 and 7 up the
	// slots (5 is the quick save), 6 kakin_hensu.
	void _initRecordStore(GameLib app) {
		try {
			Directory.CreateDirectory(mem_path);
		} catch (Exception) {
			shared_data.err_code = 1;
		}
	}

	//------------------------------------------------------*
	//	初期データダウンロード（起動時、空き容量の確認の後）	*
	//------------------------------------------------------*
	// The bundles dataNN.bin that get_data_bundle_name hands to makeTexture_png (data00 BGM,
	// data08 voices): for each data_download_tbl entry NN the 16-byte MD5 file NN_hs.bin is
	// checked first and the bundle fetched only when the one kept in mem_path does not match it;
	// a fetched bundle whose MD5 differs from its hash file is deleted.
	int data_dl_pha;		// 0 not started, 1 running, 2 done
	IEnumerator coroutine_data_dl_all(GameLib app) {
		storage_mode = 0;
		dl_fname = "data";		// the first commit sets no remote name: the same as the local one
		data_download_max = data_download_tbl.Length;
		for (int k = 0; k < data_download_max; k++) {
			string f = mem_path + string.Format("data{0:d2}", data_download_tbl[k]);
			string dat = f + "." + download_file_ext_tbl[data_download_tbl[k]];
			data_download_end_flg = 0;
			data_download_idx = data_download_tbl[k];		// coroutine_data_chk names the file by the index itself
			yield return StartCoroutine(coroutine_data_chk(app));
			if (data_download_end_flg != 1 || chk_md5(dat, f + "_hs.bin")) {
				continue;
			}
			data_download_idx = k;		// coroutine_data_download looks the number up in data_download_tbl
			data_download_end_flg = 0;
			yield return StartCoroutine(coroutine_data_download(app));
			if (data_download_end_flg == 1 && !chk_md5(dat, f + "_hs.bin")) {
				File.Delete(dat);
				data_download_end_flg = 2;
			}
		}
		data_dl_pha = 2;
	}

	//------------------------------------------------------*
	//	レコードの書き込み（byte）							*
	//------------------------------------------------------*
	int data_idx_save(GameLib app, sbyte[] data, int idx, int ofs, int size) {
		sbyte[] buff = new sbyte[size];
		data_move_byte2byte(buff, data, 0, ofs, size);
		return setRecord(app, idx, buff, size);
	}

	//------------------------------------------------------*
	//	レコードの読み込み（byte）							*
	//------------------------------------------------------*
	int data_idx_load(GameLib app, sbyte[] data, int idx, int size) {
		return getRecord(app, idx, data, size);
	}

	//------------------------------------------------------*
	//	レコードの書き込み（short）	size は short の数		*
	//------------------------------------------------------*
	int data_idx_save_short(GameLib app, short[] data, int idx, int ofs, int size) {
		sbyte[] buff = new sbyte[size * 2];
		data_move_short2byte(buff, data, 0, ofs, size);
		return setRecord(app, idx, buff, size * 2);
	}

	//------------------------------------------------------*
	//	レコードの読み込み（short）	size はバイト数			*
	//------------------------------------------------------*
	int data_idx_load_short(GameLib app, short[] data, int idx, int size) {
		sbyte[] buff = new sbyte[size];
		int len = getRecord(app, idx, buff, size);
		if (len > 0) {
			data_move_byte2short(data, buff, 0, 0, len / 2);
		}
		return len;
	}

	//------------------------------------------------------*
	//	クイックセーブ										*
	//------------------------------------------------------*
	void q_save(GameLib app, int x, int y, int muki) {
		app.scr_hensu[294] = (short)x;
		app.scr_hensu[295] = (short)y;
		app.scr_hensu[1110] = (short)muki;
		game_save(app, now_get_game_time(app), 3);
	}

	//------------------------------------------------------*
	//	データファイルのキャッシュ							*
	//------------------------------------------------------*
	List<string> file_cash_name = new List<string>();
	List<sbyte[]> file_cash_buff = new List<sbyte[]>();

	// Returns the cache index of the file, or -1 when it can't be read.
	int file_cash_set(string fname) {
		int size;
		int idx = file_cash_name.IndexOf(fname);
		if (idx != -1) {
			return idx;
		}
		byte[] data = sysFile.fread_buff(fname, out size, japan);
		if (size == 0) {
			return -1;
		}
		sbyte[] buff = new sbyte[size];
		Buffer.BlockCopy(data, 0, buff, 0, size);
		file_cash_name.Add(fname);
		file_cash_buff.Add(buff);
		return file_cash_buff.Count - 1;
	}

	int file_cash_size_get(int idx) {
		return file_cash_buff[idx].Length;
	}

	sbyte[] file_cash_buff_get(int idx) {
		return file_cash_buff[idx];
	}

	//------------------------------------------------------*
	//	サウンドＯＮ／ＯＦＦの反映							*
	//------------------------------------------------------*
	// A sound switched back on in the options (shared_data._soundFlg) sets the volumes again.
	void snd_on_off_chk(GameLib app) {
		if (shared_data._soundFlg != 0) {
			shared_data._soundFlg = 0;
			snd_vol_chg(app);
		}
	}

	//------------------------------------------------------*
	//	戦闘中のサウンドリクエスト待ち						*
	//------------------------------------------------------*
	void snd_req_chk(GameLib app) {
		if (app.keep_snd_wait > 0) {
			app.keep_snd_wait--;
		}
	}

	//------------------------------------------------------*
	//	システムダイアログ									*
	//------------------------------------------------------*
	// Requests wait here until the field is free of scripts and messages, then show as a notice.
	Queue<string[]> sys_dialog_que = new Queue<string[]>();

	void sys_dialog_req(GameLib app, string tit, string mes) {
		sys_dialog_que.Enqueue(new string[] { tit, mes });
	}

	void sys_dialog_ctrl_init(GameLib app) {
		sys_dialog_que.Clear();
	}

	void sys_dialog_ctrl(GameLib app) {
		if (sys_dialog_que.Count != 0) {
			string[] dlg = sys_dialog_que.Dequeue();
			notify_req(dlg[0], dlg[1]);
		}
	}
}
