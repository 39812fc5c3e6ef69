using System.IO;
using UnityEngine;
using Xunit;

// The field data in src/Resources: map 2 (the first map) shows the prologue once, places the hero at
// cell 3,3, sets flag 1500 and, until map 3 was seen, warps there (hero at 120,120). Map 3 sets flag
// 1501, holds a villager (character 1) at cell 2,4 who says "Hello." and then sets flag 1502 and
// counts variable 1001, and a door at cell 10,5 back to map 2, cell 3,4. Both maps are 16 x 11
// cells of floor ringed by wall. Map 2 also holds a walking villager at cell 8,7 and its warp
// character (see ScriptTests); map 3 a shopkeeper at cell 14,4 (ShopTests), a quest board at
// cell 2,1 (MenuJobTests), an event-battle character at 5,1 (MessageGameTests), the crafting and
// tavern keepers at 7,1 and 8,1 (ShopKindTests), and two chests (tbox_data) at cells 11,1 (a seed)
// and 12,1. Map 1, where a loaded clear save puts the hero (cell 39,33), is 41 x 35 cells of floor
// ringed by wall with a door at cell 36,33 to map 3, cell 2,2.
//
// Byte layouts (words are 16-bit, low byte first; a cell is 60 pixels):
// - Scripts mstr_NNN: a map load reads mstr_000 and then mstr_<map+1> into one buffer and runs it
//   from byte 0, so addresses count from the buffer's start (mstr_000 is "goto 3"). Code is an
//   opcode byte and word operands; a value word with bit 15 set and a low part n below 8000 reads a
//   work (flag n below 2000, else variable n-2000). Opcodes used: 00 yield, 01 A goto, 02 A message
//   at A, 06 A make the characters of the table at A, 07 A scene table, 09..0e X Y A if X ==, !=, <,
//   >, <=, >= Y goto A, 0f..13 W V W +=, -=, *=, /=, %= V, 15 W V and 18 N V set a work or variable,
//   17 F V set flag F, 19 F V A if flag F == V goto A, 21 V warp by the parameters, 24 I N C item
//   check (mode 1 adds), 27 W chest (the chest's item into W).
// - Block tables end with fe; a block is a header and commands up to the next byte of 228 or more.
//   Conditions: fc/fd f.. listed flags all 0/1, f0..f5 F V and f6..fb N V flag or variable compares,
//   ed c.. the character talked to, e7 P X Y the hero's cell. Settings: ec b.. parameters (signed
//   bytes), eb/ea set a flag/variable, e9 I N give an item.
// - Character table: 16-byte headers ff, image, facing (0 right, 1 up, 2 left, 3 down), type<<4 |
//   move type, x cell, y cell, special, width, height, x and y offset, think, dam, event, alpha,
//   angle; the n-th block is character n (0 the hero). Type 13 move 0 carries the doors; move type
//   11 walks and turns at walls. A door is an e4 header of type 13: image, facing, d0, x, y, width,
//   height, target x, target y, target facing, map*4+place, offsets, name, bit.
// - Event table (address in variable 15): ff E and conditions (usually ed c). Talking to or being
//   blocked by character c sets variable 3 = E, variable 0 = 2 and flag 36; the script's main loop
//   jumps on variable 3 and its event code clears 3, 0 and flag 36. Variable 6 is the game's request
//   (6 warp, 7 the ending, 10 the prologue), 301 opens a shop or menu.
// - Messages run to a ff byte followed by 252 or more; 00 starts a line; ASCII and Shift-JIS print;
//   \P marks a choice, \U waits for it (variable 4), \K ends a page at a key, \E ends, %b0% puts a
//   work's item name, %c(NAME=v) runs a message command (TRAP_GET=0 takes in the trap stood on, 1
//   clears it), and \G(G=kind,P=group,...) starts a message game (variables 277, 317) and waits for
//   variable 276 = 1: kinds 0/2/11 event battles, 4/5/8/10 shop lists, 13 crafting, 14 the name
//   input of character P. The words of a page that holds a \G are never typed, so the words before
//   each message game are a page of their own, ended by \K.
// - Maps mapNNN_T: _0 cells, word width, word height, then a word a cell row by row (a tile, 65535
//   none); _atr, byte 123+t the kind of tile t (0 floor, 1 wall); _5 encounters, word width, word
//   height, a byte a cell (the monster group, 255 none).
//   The world map (map 0, variable 299 <= 0) reads map000_* and mstr_001 in the same layouts and wraps
//   at its edges.
// - set1_022 monster data: word monster count, word stat count, then a 4-byte int a stat, monster
//   by monster; stat 15 (monster_dat_tbl[..][21]) is the capture kind.
public class FieldTests
{
	[Fact]
	public void NewGameRunsThePrologueOnceThenReachesTheFirstMapWithTheNamedHero()
	{
		Driver d = Driver.NewGame();
		Assert.True(d.Until(() => d.app.gamPha == 43, 100));
		Assert.True(d.Until(() => d.app.gamPha == 13, 1000));
		d.Frame();
		Assert.Equal(1, d.app.scr_hensu[89]);
		Assert.Equal(2, d.app.scr_hensu[299]);
		Assert.Equal(gameSystem.chr_name_tbl[0], d.app.ply_name_tbl[0]);
		Assert.Equal(180, d.X);
		Assert.Equal(180, d.Y);
		Assert.Equal(1, d.app.scr_flg[1500]);
	}

	[Fact]
	public void TheFirstMapsEventWarpsTheHeroToTheNextMapAtTheGivenSpot()
	{
		Driver d = Driver.OnMap3();
		Assert.Equal(3, d.app.fldNum);
		Assert.Equal(16, d.app.map_size_x);
		Assert.Equal(120, d.X);
		Assert.Equal(120, d.Y);
		Assert.Equal(1, d.app.scr_flg[1501]);
		Assert.Equal(0, d.app.scr_hensu[6]);
	}

	[Fact]
	public void SteppingOnTheDoorTakesTheHeroToItsMapAndSpot()
	{
		Driver d = Driver.OnMap3();
		Input.Hold(KeyCode.RightArrow);
		Assert.True(d.Until(() => d.X >= 600, 60));
		Input.Release(KeyCode.RightArrow);
		d.Until(() => false, 10);
		Input.Hold(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.app.scr_hensu[299] == 2, 60));
		Input.Release(KeyCode.DownArrow);
		Assert.True(d.Until(() => d.app.gamPha == 13, 60));
		d.Until(() => false, 30);
		// map 3 was seen, so the first map keeps the hero this time
		Assert.Equal(2, d.app.scr_hensu[299]);
		Assert.Equal(180, d.X);
		Assert.Equal(240, d.Y);
	}

	[Fact]
	public void WalkingMovesTheHeroUntilAWallOrACharacterStopsHim()
	{
		Driver d = Driver.OnMap3();
		d.Walk(KeyCode.DownArrow, 30);
		// the villager stands on the next cell down
		Assert.Equal(120, d.X);
		Assert.Equal(180, d.Y);
		d.Walk(KeyCode.RightArrow, 120);
		// cell 15 is wall, so the hero ends on cell 14
		Assert.Equal(840, d.X);
		Assert.Equal(180, d.Y);
		d.Walk(KeyCode.UpArrow, 60);
		Assert.Equal(60, d.Y);
	}

	// Backspace on the field with nothing open asks 「タイトルに戻りますか？」 (game_end_flg 3 off the
	// title's phases); はい (right, 508..788) goes back to the title
	[Fact]
	public void BackOnTheFieldAsksToReturnToTheTitleAndYesReturns()
	{
		Driver d = Driver.OnMap3();
		d.Press(KeyCode.Backspace);
		Assert.Equal(3, d.app.game_end_flg);
		Assert.Equal(13, d.app.gamPha);
		Assert.True(d.TapUntil(648, 363, () => d.app.game_end_flg == 5, 3));
		Assert.True(d.Until(() => d.app.gamPha == 7, 300));
		Assert.Equal(0, d.app.game_end_flg);
	}

	static void Decide(Driver d)
	{
		Input.Press(KeyCode.Return);
		d.Until(() => false, 5);
	}

	[Fact]
	public void TalkingToTheVillagerShowsHisWordsThenRunsHisEventAndFacingNobodyRunsNone()
	{
		Driver d = Driver.OnMap3();
		d.Walk(KeyCode.DownArrow, 30);
		Decide(d);
		Assert.Equal("Hello.", d.app.scr_msg[0]);
		Assert.Equal(0, d.app.scr_flg[1502]);
		// one press shows the whole line, the next closes it and the script goes on
		for (int i = 0; i < 4 && d.app.scr_flg[1502] == 0; i++) {
			Decide(d);
		}
		Assert.Equal(1, d.app.scr_flg[1502]);
		Assert.Equal(1, d.app.scr_hensu[1001]);
		Assert.Equal(0, d.app.scr_flg[36]);
		Assert.Equal(0, d.app.scr_hensu[3]);
		for (int i = 0; i < 6 && d.app.scr_hensu[1001] == 1; i++) {
			Decide(d);
		}
		Assert.Equal(2, d.app.scr_hensu[1001]);
		d.Until(() => false, 10);

		// facing the empty cell to the right
		d.Walk(KeyCode.RightArrow, 10);
		int x = d.X;
		Decide(d);
		Decide(d);
		Assert.Equal(-1, d.app.scr_msg_idx);
		Assert.Equal(0, d.app.scr_msg_wait);
		Assert.Equal(2, d.app.scr_hensu[1001]);
		d.Walk(KeyCode.RightArrow, 10);
		Assert.True(d.X > x);
	}

	[Fact]
	public void AHeldArrowDoesNotWalkTheHeroWhileTheVillagersMessageIsOpen()
	{
		Driver d = Driver.OnMap3();
		d.Walk(KeyCode.DownArrow, 30);
		Decide(d);
		Assert.Equal("Hello.", d.app.scr_msg[0]);
		d.Walk(KeyCode.RightArrow, 30);
		Assert.Equal(120, d.X);
		Assert.Equal(180, d.Y);
		for (int i = 0; i < 4 && d.app.scr_flg[1502] == 0; i++) {
			Decide(d);
		}
		Assert.Equal(1, d.app.scr_flg[1502]);
		d.Walk(KeyCode.RightArrow, 10);
		Assert.True(d.X > 120);
	}

	[Fact]
	public void AStepIsQuickSavedAndContinueFromTheTitlePutsTheHeroBack()
	{
		Driver d = Driver.OnMap3();
		string qsave = Path.Combine(d.data_path, "savedata5");
		d.Walk(KeyCode.RightArrow, 20);
		int x = d.X;
		Assert.True(x > 120);
		Assert.True(File.Exists(qsave));

		Driver again = new Driver(d.data_path);
		Assert.True(again.Until(() => again.app.gamPha == 7));
		Assert.True(again.TapUntil(130, 430, () => again.app.gamPha != 7));
		Assert.True(again.Until(() => again.app.gamPha == 13, 300));
		again.Until(() => false, 5);
		Assert.Equal(3, again.app.scr_hensu[299]);
		Assert.Equal(x, again.X);
		Assert.Equal(120, again.Y);
		Assert.Equal(gameSystem.chr_name_tbl[0], again.app.ply_name_tbl[0]);
		Assert.Equal(1, again.app.scr_flg[1500]);
	}

	[Fact]
	public void AChestOnMap3GivesItsSeedOnceAndStaysOpen()
	{
		Driver d = Driver.SeedFromTheChest();
		int chest = d.app.eveChrCnt - 2;
		Assert.Equal(d.game.item_nam_tbl[17] + " found.", d.app.a_msg[0].ToString());
		Assert.Equal(1, d.app.scr_flg[720 + 17]);
		Assert.Equal(63, d.app.gchr_image_num[chest]);
		for (int i = 0; i < 6 && d.app.scr_flg[36] != 0; i++) {
			Decide(d);
		}
		Assert.Equal(0, d.app.scr_hensu[3]);
		Decide(d);
		Decide(d);
		Assert.Equal(1, d.app.scr_flg[720 + 17]);
		Assert.Equal(0, d.app.scr_flg[36]);
	}

	// Field menu entry 10, the pots: the chest's seed (item 17) planted in pot 0 (yielding item 61)
	// and grown (its start put back a month, as the wait would) until the harvest starts.
	[Fact]
	public void TheChestsSeedIsPlantedInAPotGrowsAndIsHarvested()
	{
		Driver d = Driver.SeedFromTheChest();
		for (int i = 0; i < 6 && d.app.scr_flg[36] != 0; i++) {
			Decide(d);
		}
		d.OpenEntry(10);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.genCnt);
		Assert.Equal(17, d.app.have_item_list[0]);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(17, d.app.scr_hensu[3201]);
		Assert.Equal(0, d.app.scr_flg[720 + 17]);
		Assert.Equal(61, d.app.scr_hensu[3204]);
		int n = d.app.scr_hensu[3207];
		Assert.NotEqual(0, (int)d.Call("ueki_time_get", d.app, 0, 0) + (int)d.Call("ueki_time_get", d.app, 0, 1));
		d.app.scr_hensu[3216] = 1;	// the start put back to the 1st of the month before
		d.app.scr_hensu[3213] = (short)(d.app.scr_hensu[3213] == 1 ? 12 : d.app.scr_hensu[3213] - 1);
		d.app.scr_hensu[3210] -= (short)(d.app.scr_hensu[3213] == 12 ? 1 : 0);
		d.Press(KeyCode.Return);
		// ripe: the harvest starts; once its two effects end the yield n is in the bag
		Assert.True(n >= 1);
		Assert.True(d.Until(() => d.app.farm_efe_set == 0 && d.app.dialogFlg == 4, 30));
		Assert.Equal(n, (int)d.Call("get_have_item_num", d.app, 61, 1, 0));
		Assert.Equal(0, d.app.scr_hensu[3201]);
	}

	// The trap: bait 45 and device 48 bought from the shopkeeper, the trap menu opened by its
	// on-screen button (key bit _KEY_DIR_4), a trap set where the hero stands; stepping on it runs
	// map 3's trap event (variable 3537: 0 waiting, 1 caught), and once its time has run (its start
	// put back an hour) the catch is taken in.
	[Fact]
	public void ATrapSetFromItsButtonCatchesOneOfTheMapsCreaturesOnceItsTimeHasRun()
	{
		Driver d = Driver.OnMap3();
		d.ToShopList();
		// the list in rows of two: 0 1 / 2 4 / 6 45 / 48
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.RightArrow);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.LeftArrow);
		d.Press(KeyCode.DownArrow);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.scr_flg[720 + 45]);
		Assert.Equal(1, d.app.scr_flg[720 + 48]);
		d.Press(KeyCode.Backspace);
		Assert.True(d.Until(() => d.app.scr_hensu[3] == 0, 20));
		Assert.True(d.TapUntil(920, 230, () => d.app.map_trap_menu_flg == 1, 10));
		// a touch puts the keys to sleep (icade_btn_on_cnt): the first decide only wakes them
		d.Press(KeyCode.Return);
		Assert.Equal(0, d.app.selUse);
		d.Press(KeyCode.Return);
		Assert.Equal(1, d.app.selUse);
		// up past the top row goes to the place button; decide asks, decide sets it
		d.Press(KeyCode.UpArrow);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.Return);
		Assert.Equal(2, d.app.selOdr);
		Assert.Equal(d.app.scr_hensu[260], d.app.scr_hensu[3470]);
		Assert.Equal(0, d.app.scr_flg[720 + 45]);
		Assert.Equal(0, d.app.scr_flg[720 + 48]);
		d.Press(KeyCode.Return);
		d.Press(KeyCode.Backspace);
		Assert.Equal(0, d.app.map_trap_menu_flg);
		// the hero stands on it: still waiting
		Assert.True(d.Until(() => d.app.scr_hensu[3] == 45, 10));
		Assert.Equal(0, d.app.scr_hensu[3537]);
		Assert.Equal("The trap is waiting.", d.app.scr_msg[0]);
		for (int i = 0; i < 5 && d.app.scr_hensu[3] != 0; i++) {
			d.Press(KeyCode.Return, 10);
		}
		Assert.Equal(0, d.app.scr_hensu[3]);
		// its start put back an hour
		int t = (int)d.Call("sint_get2", d.app, d.app.scr_hensu, 3494, 3500);
		d.Call("sint_set2", d.app, d.app.scr_hensu, 3494, 3500, t - 3600);
		int mon = d.app.scr_hensu[3538] & 0x7fff;
		d.Walk(KeyCode.LeftArrow, 10);
		d.Walk(KeyCode.RightArrow, 30);
		Assert.True(d.Until(() => d.app.scr_hensu[3] == 45, 10));
		Assert.Equal(1, d.app.scr_hensu[3537]);
		for (int i = 0; i < 5 && d.app.scr_hensu[3] != 0; i++) {
			d.Press(KeyCode.Return, 10);
		}
		Assert.Equal(-1, d.app.scr_hensu[3470]);
		Assert.Equal((1 << 9) | mon, d.app.scr_hensu[3245]);
	}
}
