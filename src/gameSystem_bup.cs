/*
 * Manages three picture slots kept in the shared GameLib arrays, where slot pos draws into image
 * index 4 + pos. bup_set fills a slot from bup_num_tbl, reloads its pattern only when the table
 * entry changes, and places it from the pattern size. bup_clr empties one slot and, once all three
 * are empty, clears SYS_KEY_BUTTON_OFF from cptDrw. ctl_img_free resets every slot and deletes
 * images 3 to 6, and bup_disp_chk reports occupied slots.
 */
using UnityEngine;
using System.IO.Compression;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class gameSystem {
	void ctl_img_free(gameSystem.GameLib app) {
		bup_init(app);
		for (int i = 0; i < 3; i++) { image_delete(app, 4 + i); }
		image_delete(app, 3);
	}

	private void bup_init(gameSystem.GameLib app) {
		for(int i=0; i<3; i++) {
			app.bupNum[i] = app.bupOldNum[i] = app.bupImg[i] = 0;
			app.bupChr[i]     = KEY_DIR_16;
			app.face_type[i]  = app.mouth_type[i] = app.tere_type[i] = 0;
			app.face_sub_type[i] = app.mouth_sub_type[i] = 0;
		}
		// 99 and -1 mark that no slot is active.
		app.bup_active_num = 99;
		app.bup_active_pos = -1;		
	}

	void bup_set( gameSystem.GameLib app, int num, int pos ) {
		int i;
		short x_width;
		int x_ofs;

		int old_num, bup_ofs;

		x_ofs = 0xffff;
		bup_ofs = 0;
		app.map_rewrite_flg = 1;

		// A num of 0 clears a slot; a pos of 3 clears all three.
		if( num != 0 ) {
			i = num - 1;
			old_num = app.bupNum[pos];
			// Every num of 11 or more shares table row 10 and leaves no slot active.
			if( num < 11 ) {
				app.bupNum[pos] = bup_num_tbl[i][0];
				app.bupChr[pos] = (byte)bup_num_tbl[i][2];
				bup_ofs = bup_num_tbl[i][3];
				app.bup_active_pos = (short)pos;
			}
			else {
				app.bupNum[pos] = bup_num_tbl[10][0];
				app.bupChr[pos] = (byte)bup_num_tbl[10][2];
				bup_ofs = bup_num_tbl[10][3];
				app.bup_active_pos = -1;
			}

			if( app.bupImg[pos] != (sbyte)num ) {
				if( num <= 10 ) {
					// When two numbers map to the same table entry, the loaded image is kept and
					// only bupImg changes.
					if( old_num != app.bupNum[pos] ) {
						image_delete( app, 4 + pos );
						if( num <= 1 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup00_ptn, 811, 0, KEY_ALL_WORK_IDX ); }
						else if( num <= 2 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup01_ptn, 865, 1, KEY_ALL_WORK_IDX ); }
						else if( num <= 3 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup02_ptn, 919, 2, KEY_ALL_WORK_IDX ); }
						else if( num <= 4 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup03_ptn, 973, 3, KEY_ALL_WORK_IDX ); }
						else if( num <= 5 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup04_ptn, 1027, 4, KEY_ALL_WORK_IDX ); }
						else if( num <= 6 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup05_ptn, 1081, 5, KEY_ALL_WORK_IDX ); }
						else if( num <= 7 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup06_ptn, 1128, 6, KEY_ALL_WORK_IDX ); }
						else if( num <= 8 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup07_ptn, 1175, 7, KEY_ALL_WORK_IDX ); }
						else if( num <= 9 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup08_ptn, 1222, 8, KEY_ALL_WORK_IDX ); }
						else if( num <= 10 ) { image_ptn_set_name_png( app, "set1", 4 + pos, bup09_ptn, 1269, 9, KEY_ALL_WORK_IDX ); }
					}
				}
				else if( num >= 11 ) {
					// These numbers always load into image 4, whatever pos is.
					image_ptn_set_name_png( app, "set1", 4, null, -1, KEY_DIR_14 + num - 11, KEY_ALL_WORK_IDX );
				}
				app.bupImg[pos] = (sbyte)num;
				app.bupCnt[pos] = 0;
			}

			app.bupOldNum[pos] = (sbyte)num;

			if( num < 11 ) {
				if( num <= 10 ) {
					// Centres on bup_pos_tbl[pos] and sits the bottom at 640 + screen_ofy; for
					// example, width 200 gives x = bup_pos_tbl[pos] - 100 + bup_ofs.
					x_width = (short)( app.all_ptn[app.bupNum[pos]*4 + 2] / 2 & x_ofs );
					app.bupPosX[pos] = (short)(bup_pos_tbl[pos] -x_width + bup_ofs);
					app.bupPosY[pos] = (short)( 640 + screen_ofy - (app.all_ptn[app.bupNum[pos]*4+3] & 0xffff) );
				} else {
					app.bupPosY[pos] = USER_KEY_BUTTON_MAX;
				}
			} else {
				// Centres image 4 on x = 480.
				app.bupPosX[pos] = (short)( 480 - Iget_image_width(4)/2 );
				app.bupPosY[pos] = 0;
			}

			app.cptDrw |= SYS_KEY_BUTTON_OFF;
		}
		else if( pos == 3 ) {
			for(i=0; i<3; i++) { bup_clr( app, i ); }
		}
		else { bup_clr( app, pos ); }
	}

	void bup_clr( gameSystem.GameLib app, int pos ) {
		image_delete( app, 4 + pos );
		app.bupNum[pos] = 0;
		app.bupChr[pos] = KEY_DIR_16;
		app.bupOldNum[pos] = 0;
		app.bupImg[pos] = 0;
		if( app.bup_active_pos == pos ) { app.bup_active_pos = -1; }
		// The flag stays set while any slot still holds a picture.
		for( int i = 0; i < 3; i++ ) { if( app.bupNum[i] != 0 ) { return; } }
		app.cptDrw &= ~SYS_KEY_BUTTON_OFF;
	}

	private int bup_disp_chk( gameSystem.GameLib app ) {
		int i, flg = 0;
		// Returns 1 only while Scr_lock_chk holds or a message wait is pending, and at least one
		// slot is in use.
		if( Scr_lock_chk( app ) != false || app.scr_msg_wait != 0 ) {
			for( i = 0; i < 3; i++ ) { if( app.bupNum[i] != 0 ) { flg = 1; break; } }
		}
		return flg;
	}
}
