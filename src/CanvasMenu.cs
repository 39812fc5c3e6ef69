using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// CanvasMenu: the equipment menu built on the engine's UI (a Canvas with buttons and texts).
// Keys drive it: Left/Right change the character, Up/Down the button, Return picks, Backspace
// goes back.
namespace CanvasMenu {
	public enum EquipMode {
		TOP,
		WEAPON,
		HEAD,
		ARMOUR,
	}

	public class UIObject : MonoBehaviour {
		// Makes the prefab at path (under Resources) with its component T.
		public static T Create<T>(string path) where T : UIObject {
			GameObject pre = Resources.Load<GameObject>(path);
			GameObject obj = pre != null ? Object.Instantiate(pre) : new GameObject(path);
			T ret = obj.GetComponent<T>();
			if (ret == null) {
				ret = obj.AddComponent<T>();
			}
			ret.on_create();
			return ret;
		}

		protected virtual void on_create() {
		}

		// full-width digits and signs: "12" gives "１２"
		public static string GetZenNum(string str) {
			StringBuilder sb = new StringBuilder();
			foreach (char c in str) {
				if (c >= '0' && c <= '9') {
					sb.Append((char)('０' + (c - '0')));
				} else if (c == '-') {
					sb.Append('－');
				} else if (c == '+') {
					sb.Append('＋');
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}

		public static string GetNumberString(int num) {
			return GetZenNum(num.ToString());
		}

		public void Delete() {
			Object.Destroy(gameObject);
		}

		protected Text add_text(string name) {
			GameObject obj = new GameObject(name);
			obj.transform.SetParent(transform, false);
			return obj.AddComponent<Text>();
		}
	}

	public class UIButton : UIObject {
		public int Index;
		protected Text title;
		protected Text text;

		protected override void on_create() {
			title = add_text("Title");
			text = add_text("Text");
		}

		public void SetTitle(string str) {
			title.text = str;
		}

		public void SetText(string str) {
			text.text = str;
		}
	}

	public class WeaponButton : UIButton {
		Text param;

		protected override void on_create() {
			base.on_create();
			param = add_text("Parameters");
		}

		public void SetTitleColor(int rgb) {
			title.color = new Color(((rgb >> 16) & 0xff) / 255f, ((rgb >> 8) & 0xff) / 255f, (rgb & 0xff) / 255f);
		}

		// four weapon parameters: p the kinds, v their values
		public void SetParameters(List<int> p, List<int> v) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < p.Count; i++) {
				sb.Append(GetNumberString(p[i])).Append(' ').Append(GetNumberString(v[i])).Append('\n');
			}
			param.text = sb.ToString();
		}

		public void SetParameters() {
			param.text = "";
		}
	}

	public class ArmourButton : UIButton {
		Text param;

		protected override void on_create() {
			base.on_create();
			param = add_text("Parameters");
		}

		public void SetParameters(int def) {
			param.text = GetNumberString(def);
		}

		public void SetParameters() {
			param.text = "";
		}
	}

	// the scrolling list of item buttons; an empty button closes it and cannot be picked
	public class UIScrollView {
		internal List<UIButton> list = new List<UIButton>();
		internal int count;		// buttons that can be picked
		Transform parent;

		internal UIScrollView(Transform parent) {
			this.parent = parent;
		}

		public void AddList(UIButton button) {
			button.Index = list.Count;
			button.transform.SetParent(parent, false);
			list.Add(button);
			count = list.Count;
		}

		public void AddEmptyButton() {
			UIButton button = UIObject.Create<UIButton>("ui/Equip/EmptyButton");
			button.Index = -1;
			button.transform.SetParent(parent, false);
			list.Add(button);
		}

		internal void Clear() {
			foreach (UIButton b in list) {
				b.Delete();
			}
			list.Clear();
			count = 0;
		}
	}

	public class UICanvasBase : UIObject {
		public static int Sound = -1;		// sound effect asked for by the canvas, -1 none
		public static bool SoundFlag;
		protected const int SND_CURSOR = 22;
		protected const int SND_ENTER = 23;

		public bool endFlag;
		public bool submitFlag;
		public bool cancelFlag;

		protected override void on_create() {
			if (GetComponent<Canvas>() == null) {
				gameObject.AddComponent<Canvas>();
			}
		}

		public bool Active {
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public void ClickBackButton() {
			endFlag = true;
		}

		protected static void sound(int no) {
			Sound = no;
			SoundFlag = true;
		}
	}

	public class EquipCanvas : UICanvasBase {
		public UIButton[] Button;		// TOP: weapon, head, armour, best, best for all
		public EquipMode Mode;
		List<int> chara;
		int sel_chara;
		int sel;
		UIScrollView scroll;
		Text[] param;

		public void Init(List<int> chara) {
			this.chara = chara;
			Button = new UIButton[] {
				Create<WeaponButton>("ui/Equip/WeaponButton"),
				Create<ArmourButton>("ui/Equip/HeadButton"),
				Create<ArmourButton>("ui/Equip/ArmourButton"),
				Create<UIButton>("ui/Equip/BestButton"),
				Create<UIButton>("ui/Equip/AllBestButton"),
			};
			foreach (UIButton b in Button) {
				b.transform.SetParent(transform, false);
			}
			Button[4].SetTitle("全員\n最強装備");
			Button[4].SetText("全員の装備を最強にします。");
			scroll = new UIScrollView(transform);
			Mode = EquipMode.TOP;
		}

		public int GetSelectChara() {
			return sel_chara;
		}

		public UIScrollView GetScrollView() {
			return scroll;
		}

		public void ChangeMode(EquipMode mode) {
			Mode = mode;
			scroll.Clear();
			sel = 0;
		}

		// the picked button: TOP its place, a list its Index (0x270f for no equipment)
		public int Index {
			get { return Mode == EquipMode.TOP ? sel : scroll.list[sel].Index; }
			set { sel = value; }
		}

		public void SetTitle(int idx, string title, string text) {
			Button[idx].SetTitle(title);
			Button[idx].SetText(text);
		}

		// the character's parameters as shown, each with its colour
		public void SetParameters(List<string> str, List<int> col) {
			if (param == null || param.Length != str.Count) {
				param = new Text[str.Count];
				for (int i = 0; i < param.Length; i++) {
					param[i] = add_text("Parameter" + i);
				}
			}
			for (int i = 0; i < str.Count; i++) {
				param[i].text = str[i];
				param[i].color = new Color(((col[i] >> 16) & 0xff) / 255f, ((col[i] >> 8) & 0xff) / 255f, (col[i] & 0xff) / 255f);
			}
		}

		void Update() {
			if (endFlag || submitFlag || !Active) {
				return;
			}
			int max = Mode == EquipMode.TOP ? Button.Length : scroll.count;
			if (Input.GetKeyDown(KeyCode.Return)) {
				if (max > 0) {
					submitFlag = true;
					sound(SND_ENTER);
				}
			} else if (Input.GetKeyDown(KeyCode.Backspace)) {
				if (Mode == EquipMode.TOP) {
					ClickBackButton();
				} else {
					cancelFlag = submitFlag = true;
				}
			} else if (max > 0 && Input.GetKeyDown(KeyCode.UpArrow)) {
				sel = (sel + max - 1) % max;
				sound(SND_CURSOR);
			} else if (max > 0 && Input.GetKeyDown(KeyCode.DownArrow)) {
				sel = (sel + 1) % max;
				sound(SND_CURSOR);
			} else if (Mode == EquipMode.TOP && chara.Count > 1 && Input.GetKeyDown(KeyCode.LeftArrow)) {
				sel_chara = (sel_chara + chara.Count - 1) % chara.Count;
				sound(SND_CURSOR);
			} else if (Mode == EquipMode.TOP && chara.Count > 1 && Input.GetKeyDown(KeyCode.RightArrow)) {
				sel_chara = (sel_chara + 1) % chara.Count;
				sound(SND_CURSOR);
			}
		}
	}
}
