/*
 * Draws the game's framed windows, message bars and choice menus, and runs the per-frame overlay
 * pass that draws on top of the scene. window_draw is the shared painter: a mode bit mask picks
 * one frame style, a colour row index picks fill colours or a tiled fill pattern, and an alpha
 * percentage dims the whole result. The name, message and selection helpers call it or repeat its
 * stretch arithmetic with fixed sizes. sel_window_draw_sub also registers a touch or key region
 * for each button through sys_key_req. cock_disp clears or carries over pending draw bits, runs
 * the scene writer, then adds fades, effects, the frame, map names, top messages and history in a
 * fixed order.
 */
using UnityEngine;

public partial class gameSystem {
	/// <summary>
	/// Paints one window at (x, y) of size wh by ht. The branches form an else-if chain in a fixed
	/// order, so only the first bit group matched in mode is drawn: 129, 1028, 8, 16, 0x220, 0x100,
	/// 64, 0x800, 0x1000, then 0x62000. For example, a mode with both bit 1 and bit 8 set gets only
	/// the gradient style. col_num indexes win_col_tbl and win_col_ptn_tbl. rgb_alpha is a
	/// percentage that further scales alp.
	/// </summary>
	void window_draw(GameLib app, int x, int y, int wh, int ht, int mode, int col_num, int rgb_alpha)
	{
		int alp = 100;
		int col0 = 0;
		int col1 = 0;
		// ptn starts at 0 and is first used as the column offset into win_col_tbl. Later it is
		// reused for a vertical stretch percentage or a width, so the table lookups must come
		// before any reassignment.
		int ptn = 0;
		int w;
		int h;
		int num;
		int ptn_no = 0;
		int u = 0;
		int v = 0;
		int d = 0;

		if((mode & 0x100000) != 0)
		{
			// Blink: alp switches between 50 and 100 each time bit 1 of sysTim changes, which
			// happens every two ticks.
			alp = 50 + (app.sysTim / 2 & 1) * 50;
		}
		else if((mode & 0x4000) != 0)
		{
			alp = icade_col_par_get();
		}
		if((mode & 0x8000) != 0)
		{
			// With the pulsing 0x4000 flag, 0x8000 halves the pulsed value. Without it, 0x8000
			// fixes alp at 30.
			alp = (mode & 0x4000) != 0 ? alp / 2 : 30;
		}

		if((mode & 129) != 0)
		{
			if((mode & 128) == 0)
			{
				col0 = win_col_tbl[col_num][ptn];
				col1 = win_col_tbl[col_num][ptn + 1];
				// alp becomes a combined percentage, e.g. alp 50 and rgb_alpha 80 give 40.
				alp = alp * rgb_alpha / 100;
				// Each of the three 8-bit channels is scaled separately by alp percent and packed
				// back, so a channel of 200 at alp 40 becomes 80. Any byte above the third channel
				// is dropped.
				col0 = (col0 & 255) * alp / 100 | ((col0 >> 8 & 255) * alp / 100 << 8) | ((col0 >> 16 & 255) * alp / 100 << 16);
				col1 = (col1 & 255) * alp / 100 | ((col1 >> 8 & 255) * alp / 100 << 8) | ((col1 >> 16 & 255) * alp / 100 << 16);
				// The fill is inset 2 pixels on every side so the border pieces drawn below cover
				// its edge.
				fillRectGradationRGB(x + 2, y + 2, wh - 4, ht - 4, col0, col1, 75, 75, 0);
			}
			else if(col_num != 11)
			{
				// Pattern-fill variant used when bit 128 is set. A tile 10 wide is stretched to
				// cover the inner area, which is the window less 4 pixels per side. Row 11 has no
				// fill, so only the border is drawn.
				w = (wh - 8) * 65535 / 10;
				h = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
				num = (w * 100 + 58982) / 65535;
				ptn = (h * 100 + 58982) / 65535;
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, num, ptn, 0, 100, alp * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
			// Computes stretch percentages that make a 22-pixel border piece span wh-8 and ht-8,
			// using 16.16 fixed point. The added 58982 is about 0.9 of 65535, so a percentage is
			// rounded up unless its fraction is under 0.1. For wh 366: 358*65535/22 = 1066433, and
			// (1066433*100+58982)/65535 = 1628, against an exact 1627.3.
			w = (wh - 8) * 65535 / 22;
			h = (ht - 8) * 65535 / 22;
			num = (w * 100 + 58982) / 65535;
			ptn = (h * 100 + 58982) / 65535;
			// Top and bottom edges start 4 pixels in and are stretched horizontally. The side
			// edges below start 4 pixels down and are stretched vertically. The four unscaled
			// corners are drawn last, at the 22-pixel inset from the far edges.
			draw_ptn_sub2(app, 170, x + 4, y, num, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 176, x + 4, y + ht - 22, num, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 172, x, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 174, x + wh - 22, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 183, x, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 184, x + wh - 22, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 169, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 180, x + wh - 22, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 182, x + wh - 22, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 181, x, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 1028) != 0)
		{
			// ptn is still 0 here, so this reads the third and fourth entries of the colour row.
			// The gradient covers the full rect with no inset.
			col0 = win_col_tbl[col_num][ptn + 2];
			col1 = win_col_tbl[col_num][ptn + 3];
			fillRectGradationRGB(x, y, wh, ht, col0, col1, 75, 75, 0);
			// Strip pattern 195 or 196 is stretched from a 948-pixel base to the window width. Row
			// 1 uses 195 and every other row uses 196. When bit 0x400 is set, only the gradient is
			// drawn.
			w = wh * 65535 / 948;
			num = (w * 100 + 58982) / 65535;
			if(col_num != 1)
			{
				ptn_no = 1;
			}
			if((mode & 0x400) == 0)
			{
				draw_ptn_sub(app, 195 + ptn_no, x, y, num, 100, 0);
				// The bottom strip sits 4 pixels above the bottom edge.
				draw_ptn_sub(app, 195 + ptn_no, x, y + ht - 4, num, 100, 0);
			}
		}
		else if((mode & 8) != 0)
		{
			if(col_num != 11)
			{
				// Row 6 sizes its fill from pattern 197's actual width and height rather than the
				// fixed 10 width.
				if(col_num == 6)
				{
					w = (wh - 8) * 65535 / get_ptn_width(app, 197);
					h = (ht - 8) * 65535 / get_ptn_height(app, 197);
					num = (w * 100 + 58982) / 65535;
					ptn = (h * 100 + 58982) / 65535;
				}
				else
				{
					w = (wh - 8) * 65535 / 10;
					h = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
					num = (w * 100 + 58982) / 65535;
					ptn = (h * 100 + 58982) / 65535;
				}
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, num, ptn, 0, 100, alp * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
			w = (wh - 8) * 65535 / 22;
			h = (ht - 8) * 65535 / 22;
			num = (w * 100 + 58982) / 65535;
			ptn = (h * 100 + 58982) / 65535;
			draw_ptn_sub2(app, 170, x + 4, y, num, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 176, x + 4, y + ht - 22, num, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 172, x, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 174, x + wh - 22, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 183, x, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			// Same as the 129 border, but with a different set of corner pieces, and it has no
			// second pair of side pieces.
			draw_ptn_sub2(app, 169, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 171, x + wh - 22, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 177, x + wh - 22, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 181, x, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 16) != 0)
		{
			if(col_num != 11)
			{
				if(col_num == 6)
				{
					w = (wh - 8) * 65535 / get_ptn_width(app, 197);
					h = (ht - 8) * 65535 / get_ptn_height(app, 197);
					num = (w * 100 + 58982) / 65535;
					ptn = (h * 100 + 58982) / 65535;
				}
				else
				{
					w = (wh - 8) * 65535 / 10;
					h = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
					num = (w * 100 + 58982) / 65535;
					ptn = (h * 100 + 58982) / 65535;
				}
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, num, ptn, 0, 100, alp * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
			w = (wh - 8) * 65535 / 22;
			h = (ht - 8) * 65535 / 22;
			num = (w * 100 + 58982) / 65535;
			ptn = (h * 100 + 58982) / 65535;
			draw_ptn_sub2(app, 170, x + 4, y, num, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 176, x + 4, y + ht - 22, num, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 172, x, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 174, x + wh - 22, y + 4, 100, ptn, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			// Bit 16 differs from bit 8 only in which four corner pieces are used.
			draw_ptn_sub2(app, 178, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 171, x + wh - 22, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 177, x + wh - 22, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 175, x, y + ht - 22, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 0x220) != 0)
		{
			if((mode & 0x200) == 0)
			{
				// Bit 0x200 draws the border alone. Bit 0x20 also fills a fixed two-colour
				// gradient behind it. This style ignores alp and rgb_alpha and always draws at
				// 100.
				fillRectGradationRGB(x, y, wh, ht, 0x36007f, 0x000000, 80, 80, 0);
			}
			w = (wh - 8) * 65535 / 22;
			h = (ht - 8) * 65535 / 22;
			num = (w * 100 + 58982) / 65535;
			ptn = (h * 100 + 58982) / 65535;
			draw_ptn_sub2(app, 170, x + 4, y, num, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 176, x + 4, y + ht - 22, num, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 172, x, y + 4, 100, ptn, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 174, x + wh - 22, y + 4, 100, ptn, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 178, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 171, x + wh - 22, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 177, x + wh - 22, y + ht - 22, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 175, x, y + ht - 22, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 0x100) != 0)
		{
			// This style uses 35-pixel corners offset 31 pixels, with 4-pixel edge tiles covering
			// wh-62 and ht-62. At or below 62 pixels the percentage is zero or negative and that
			// pair of edges is skipped.
			w = (wh - 62) * 65535 / 4;
			h = (ht - 62) * 65535 / 4;
			num = (w * 100 + 58982) / 65535;
			ptn = (h * 100 + 58982) / 65535;
			if(num > 0)
			{
				draw_ptn_sub2(app, 250, x + 31, y, num, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 252, x + 31, y + ht - 35, num, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
			if(ptn > 0)
			{
				draw_ptn_sub2(app, 251, x, y + 31, 100, ptn, 0, 100, 100, 0, 0, 0, 0, 0, 0);
				draw_ptn_sub2(app, 253, x + wh - 35, y + 31, 100, ptn, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			}
			draw_ptn_sub2(app, 246, x, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 247, x + wh - 35, y, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 249, x + wh - 35, y + ht - 35, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 248, x, y + ht - 35, 100, 100, 0, 100, 100, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 64) != 0)
		{
			if((mode & 0x104000) != 0)
			{
				// Flat fill with 0x7F in the top byte. When a blink or pulse bit is set, the three
				// colour channels are scaled by alp; otherwise they are zero.
				fillRectRGB(x, y, wh, ht, (255 * alp / 100 & 255) | ((124 * alp / 100 & 255) << 8) | ((93 * alp / 100 & 255) << 16) | unchecked((int)0x7F000000), 0, 1);
			}
			else
			{
				fillRectRGB(x, y, wh, ht, unchecked((int)0x7F000000), 0, 1);
			}
		}
		else if((mode & 0x800) != 0)
		{
			if(col_num != 11)
			{
				w = (wh - 8) * 65535 / 10;
				h = (ht - 8) * 65535 / get_ptn_height(app, win_col_ptn_tbl[col_num]);
				num = (w * 100 + 58982) / 65535;
				ptn = (h * 100 + 58982) / 65535;
				draw_ptn_sub2(app, win_col_ptn_tbl[col_num], x + 4, y + 4, num, ptn, 0, 100, alp * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			}
			w = (wh - 20) * 65535 / 21;
			h = (ht - 20) * 65535 / 74;
			num = (w * 100 + 58982) / 65535;
			ptn = (h * 100 + 58982) / 65535;
			// Border made of 10-pixel pieces stretched with float ratios: edge length over the
			// piece's own width or height. For example, wh 300 on a piece 40 wide gives 7.0.
			draw_ptn_sub2f(app, 306, x + 10, y, (float)(wh - 20) / (float)get_ptn_width(app, 306), (float)1, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2f(app, 310, x + 10, y + ht - 10, (float)(wh - 20) / (float)get_ptn_width(app, 310), (float)1, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2f(app, 312, x, y + 10, (float)1, (float)(ht - 20) / (float)get_ptn_height(app, 312), 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2f(app, 308, x + wh - 10, y + 10, (float)1, (float)(ht - 20) / (float)get_ptn_height(app, 308), 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 305, x, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 307, x + wh - 10, y, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 309, x + wh - 10, y + ht - 10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2(app, 311, x, y + ht - 10, 100, 100, 0, 100, rgb_alpha, 0, 0, 0, 0, 0, 0);
		}
		else if((mode & 0x1000) != 0)
		{
			// Only the two stretched strips plus two unscaled side pieces are drawn, with no fill.
			// The side pieces are placed 6 pixels left of x and 4 pixels inside the right edge.
			w = wh * 65535 / 948;
			num = (w * 100 + 58982) / 65535;
			if(col_num != 1)
			{
				ptn_no = 1;
			}
			draw_ptn_sub(app, 195 + ptn_no, x, y, num, 100, 0);
			draw_ptn_sub(app, 195 + ptn_no, x, y + ht - 4, num, 100, 0);
			draw_ptn_sub(app, 312, x - 6, y, 100, 100, 0);
			draw_ptn_sub(app, 308, x + wh - 4, y, 100, 100, 0);
		}
		else if((mode & 0x62000) != 0)
		{
			// 0x2000 draws only the right end cap, 0x20000 only the left, and any other bit of
			// 0x62000 both. u and v shift the body and strips right when a left cap is present. d
			// is the body width and ptn the strip width.
			if((mode & 0x2000) != 0)
			{
				u = 0;
				v = 0;
				d = wh + 16 - 23;
				ptn = wh + 2 - 23;
			}
			else if((mode & 0x20000) != 0)
			{
				u = 7;
				v = 21;
				d = wh + 16 - 23;
				ptn = wh + 2 - 23;
			}
			else
			{
				u = 7;
				v = 21;
				d = wh - 14;
				ptn = wh - 46 + 4;
			}
			// The body is stretched from pattern 121's size to d by ht-16, starting 8 pixels down.
			draw_ptn_sub2f(app, 121, x + u, y + 8, (float)d / (float)get_ptn_width(app, 121), (float)(ht - 16) / (float)get_ptn_height(app, 121), 0, 100, alp * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			if((mode & 0x2000) != 0)
			{
				draw_ptn(app, 139, x + wh - 23, y);
			}
			else if((mode & 0x20000) != 0)
			{
				draw_ptn(app, 138, x, y);
			}
			else
			{
				draw_ptn(app, 138, x, y);
				draw_ptn(app, 139, x + wh - 23, y);
			}
			// Strips are drawn at y+3 and at ht-11 below y, stretched to ptn wide at natural
			// height.
			draw_ptn_sub2f(app, 195, x + v, y + 3, (float)ptn / (float)get_ptn_width(app, 195), 1, 0, 100, alp * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
			draw_ptn_sub2f(app, 195, x + v, y - 3 + ht - 8, (float)ptn / (float)get_ptn_width(app, 195), 1, 0, 100, alp * rgb_alpha / 100, 0, 0, 0, 0, 0, 0);
		}
	}

	/// <summary>
	/// The frame is always 366 by 52 in mode 1 with colour row 7. The wh and ht arguments do not
	/// affect it.
	/// </summary>
	void name_window_draw(GameLib app, int x, int y, int wh, int ht)
	{
		window_draw(app, x, y, 366, 52, 1, 7, 100);
	}

	/// <summary>
	/// Draws a full screen-width bar 160 tall with a fixed gradient and edge strips 4 pixels inside
	/// the top and bottom. The mode argument is not read.
	/// </summary>
	void msg_window_draw(GameLib app, int x, int y, int mode)
	{
		fillRectGradationRGB(x, y, screen_width, 160, 0x38495a, 0x1e2533, 70, 70, 0);
		int w = screen_width * 65535 / 948;
		int num = (w * 100 + 58982) / 65535;
		draw_ptn_sub(app, 195, x, y, num, 100, 0);
		draw_ptn_sub(app, 195, x, y + 160 - 4, num, 100, 0);
	}

	/// <summary>
	/// Same as msg_window_draw, but with the height passed in.
	/// </summary>
	void msg_window_draw2(GameLib app, int x, int y, int mode, int heigth)
	{
		fillRectGradationRGB(x, y, screen_width, heigth, 0x38495a, 0x1e2533, 70, 70, 0);
		int w = screen_width * 65535 / 948;
		int num = (w * 100 + 58982) / 65535;
		draw_ptn_sub(app, 195, x, y, num, 100, 0);
		draw_ptn_sub(app, 195, x, y + heigth - 4, num, 100, 0);
	}

	/// <summary>
	/// Draws a selection without a disabled-button table or forced cursor. It uses the player
	/// portrait icons when the labels are a "%P" marker.
	/// </summary>
	void sel_window_draw(GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int sel_max, int sel, int key_start, int key_add)
	{
		sel_window_draw_sub(app, x, y, str_tbl, btn_str_tbl, null, sel_max, sel, key_start, key_add, 0, 0);
	}

	/// <summary>
	/// Draws a 944 by 230 choice window: title lines from str_tbl, then sel_max buttons laid out by
	/// row engel of sel_btn_pos_tbl (start x, button width, step). Rows 5 and up are used for icon
	/// layouts. Each enabled button gets a key region while key_start is not -1.
	/// </summary>
	void sel_window_draw_sub(GameLib app, int x, int y, string[] str_tbl, string[] btn_str_tbl, int[] btn_enable_tbl, int sel_max, int sel, int key_start, int key_add, int cur_use, int ico_mode)
	{
		int n, m, li, lp;
		int engel = sel_max - 1;
		string[] str = new string[5];
		// A "%P" or "%P2" first label turns the buttons into icon buttons. The labels are rebuilt
		// into a 5-slot array, so sel_max must not exceed 5 on this path.
		if(btn_str_tbl[0] == "%P" || btn_str_tbl[0] == "%P2")
		{
			if(ico_mode == 0)
			{
				m = player_num_get(app);
			}
			else if(app.scr_hensu[20] < 30)
			{
				sel_max--;
				engel = sel_max - 1;
			}
			m = sel_max;
			n = 0;
			while(n < m)
			{
				// With "%P2", a slot whose scr_hensu[269+n] is 0 is marked "%P0" and drawn dimmed
				// and grey below.
				if(btn_str_tbl[0] == "%P2" && app.scr_hensu[269 + n] == 0)
				{
					str[n] = "%P0";
				}
				else
				{
					str[n] = "%P";
				}
				n++;
			}
			btn_str_tbl = str;
			engel += 5;
		}
		window_draw(app, x, y, 944, 230, 1, 5, 100);
		__setColor(app, 0xffffff);
		setShadowColor(app, 0);
		n = 0;
		while(n < str_tbl.Length)
		{
			// Title lines are 32 pixels apart from y+22 and always use x 480, whatever x is
			// passed.
			drawString_sub(app, str_tbl[n], 480, y + 22 + n * 32, 9);
			n++;
		}
		n = 0;
		while(n < sel_max)
		{
			__setColor(app, 0xffffff);
			li = 0;
			// li, lp and m start as the colour row, frame mode and alpha passed to window_draw:
			// row 0, style 16, full alpha.
			lp = 16;
			m = 100;
			if(n == sel)
			{
				// The highlight only shows when sys_save[31] is nonzero or the caller forces it
				// with cur_use. It switches to colour row 4, pulsing alpha and yellow text.
				if(app.sys_save[31] != 0 || cur_use != 0)
				{
					li = 4;
					lp |= 0x4000;
					__setColor(app, 0xffff00);
				}
			}
			if(btn_enable_tbl != null && btn_enable_tbl[n] != 0)
			{
				m = 50;
				__setColor(app, 0x949494);
			}
			if(btn_str_tbl[n].IndexOf("%P") >= 0)
			{
				if(btn_str_tbl[n] == "%P0")
				{
					m = 50;
					__setColor(app, 0x949494);
				}
				// For icons, m is recoded into a state: 0 normal, 1 dimmed, 2 highlighted, 3
				// highlighted and dimmed. li becomes the alpha, either the pulse value or 100/50.
				if((lp & 0x4000) != 0)
				{
					li = icade_col_par_get();
					if(m == 100)
					{
						m = 2;
					}
					else
					{
						m = 3;
					}
				}
				else
				{
					li = m;
					if(m == 100)
					{
						m = 0;
					}
					else
					{
						m = 1;
					}
				}
				if(ico_mode == 0)
				{
					menu_bup_draw_sub(app, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2], y + 124, app.scr_hensu[269 + n], 7, 0, m, 0, -1);
				}
				else if(ico_mode == 2)
				{
					draw_ptn_sub2(app, 54, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2] + 5, y + 124, 133, 133, 0, 100, li, 0, 0, 0, 0, 0, 0);
				}
				else
				{
					draw_ptn_sub2(app, 49 + n, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2] + 5, y + 124, 133, 133, 0, 100, li, 0, 0, 0, 0, 0, 0);
				}
				// After drawing, lp is reused as a flag: 1 for an icon button and 0 for a framed
				// text button. This sets the key region height to 90 or 70.
				lp = 1;
			}
			else
			{
				window_draw(app, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2], y + 123, sel_btn_pos_tbl[engel, 1], 70, lp, li, m);
				drawString_sub(app, btn_str_tbl[n], x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2] + sel_btn_pos_tbl[engel, 1] / 2, y + 123 + 24, 9);
				lp = 0;
			}
			if(key_start != -1)
			{
				// Buttons disabled through btn_enable_tbl get no key region. "%P0" icons are only
				// dimmed and still get one. key_add 0 numbers keys upward from key_start and any
				// other value numbers them downward.
				if(btn_enable_tbl == null || btn_enable_tbl[n] == 0)
				{
					if(lp == 0)
					{
						if(key_add == 0)
						{
							sys_key_req(key_start + n, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2], y + 123, sel_btn_pos_tbl[engel, 1], 70, 1, 2);
						}
						else
						{
							sys_key_req(key_start - n, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2], y + 123, sel_btn_pos_tbl[engel, 1], 70, 1, 2);
						}
					}
					else if(key_add == 0)
					{
						sys_key_req(key_start + n, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2], y + 123, sel_btn_pos_tbl[engel, 1], 90, 1, 2);
					}
					else
					{
						sys_key_req(key_start - n, x + sel_btn_pos_tbl[engel, 0] + n * sel_btn_pos_tbl[engel, 2], y + 123, sel_btn_pos_tbl[engel, 1], 90, 1, 2);
					}
				}
			}
			n++;
		}
	}

	/// <summary>
	/// Runs once per frame, drawing the scene and the overlays in a fixed order. The later calls
	/// come after the frame, the map name and the top messages.
	/// </summary>
	void cock_disp(GameLib app)
	{
		int put;
		if(app.map_rewrite_flg != 0)
		{
			app.map_rewrite_flg = 0;
		}
		// The pending draw bits are taken and cleared before cock_wrt runs. Any bit it does not
		// report in wc is put back for the next frame, alongside bits it set itself. For example,
		// put 0b101 with wc 0b001 leaves 0b100 pending.
		put = app.cptDrw;
		app.cptDrw = 0;
		int wc = cock_wrt(app, put);
		app.cptDrw |= put & ~wc;
		procSetumeiWinCtrl(app);
		// Screen fill driven by scr_flg[59]: 1 and 5 fill black, 3 and 6 fill white. 5 and 6 cover
		// 480+screen_ofy rows; 1 and 3 cover a fixed 960 by 640. Other nonzero values only set the
		// colour to black.
		if(app.scr_flg[59] != 0)
		{
			__setColor(app, 0);
			if(app.scr_flg[59] == 1 || app.scr_flg[59] == 5)
			{
				if(app.scr_flg[59] == 5)
				{
					_fillRect(0, 0, 960, 480 + screen_ofy);
				}
				else
				{
					_fillRect(0, 0, 960, 640);
				}
			}
			else if(app.scr_flg[59] == 3 || app.scr_flg[59] == 6)
			{
				__setColor(app, 0xffffff);
				if(app.scr_flg[59] == 6)
				{
					_fillRect(0, 0, 960, 480 + screen_ofy);
				}
				else
				{
					_fillRect(0, 0, 960, 640);
				}
			}
		}
		if(app.btl_pha == 17)
		{
			str_canvas_flush();
		}
		// Effects are drawn only when efe_draw_flg is nonzero and bit 128 of it is clear.
		if(app.efe_draw_flg != 0 && (app.efe_draw_flg & 128) == 0)
		{
			efe_draw(app);
		}
		// The cockpit frame is skipped in game phase 34 and while the history view is open.
		if(app.gamPha != 34 && app.rireki_disp_flg == 0)
		{
			this.cock_waku_draw(app, 0);
		}
		this.map_name_ctrl(app);
		if(app.top_msg_tbl_cnt > 0)
		{
			top_msg_draw(app);
		}
		if(app.rireki_disp_flg != 0)
		{
			rireki_draw(app);
		}
		// Its overlay is drawn last, whenever its request state is nonzero.
		if(this.twitter_req_stat != 0)
		{
			this.twitter_draw(app);
		}
	}
}
