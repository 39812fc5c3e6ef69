// Stand-in for the native plug-in bridge the game calls as Binding: the point (paid currency)
// plug-in, the licence (crack) check, the news and contact web windows, analytics and device
// queries. Nothing here reaches a network or a store. Billing answers unpaid: no point is ever
// added unless a test sets point_add itself. The licence check always refuses. Web windows and
// analytics only record the call in calls.
using System.Collections.Generic;
using System.Reflection;

public static class Binding
{
	public static readonly List<string> calls = new List<string>();
	public static int point_add;

	static void record(string call)
	{
		calls.Add(call);
	}

	// point plug-in
	public static void priritec_plugin_init() { record("priritec_plugin_init"); }
	public static void priritec_plugin_reset() { record("priritec_plugin_reset"); }
	public static void priritec_plugin_end() { record("priritec_plugin_end"); }
	public static void priritec_point_max_set(int max) { record("priritec_point_max_set " + max); }
	public static void priritec_point_buy() { record("priritec_point_buy"); }
	public static void priritec_point_chk() { record("priritec_point_chk"); }
	// -1: no dialog open
	public static int priritec_point_dialog() { return -1; }
	public static int user_priritec_point_add_get()
	{
		int point = point_add;
		point_add = 0;
		return point;
	}
	public static void user_priritec_point_update(int point) { record("user_priritec_point_update " + point); }

	// licence check: nonzero is an unverified copy
	public static int crack_chk() { return 1; }
	public static int xplay_chk() { return 0; }
	public static int xplay_key_chk() { return 0; }
	public static bool netWorkCheck() { return false; }
	public static string model_name_get() { return System.Environment.OSVersion.Platform.ToString(); }
	public static string ver_str_get()
	{
		Assembly asm = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
		return asm.GetName().Version.ToString(3);
	}

	// web windows
	public static int jump_web_page2(string url, string err_url) { record("jump_web_page2 " + url); return 0; }
	public static void otoiawase_req(string app_id) { record("otoiawase_req " + app_id); }
	public static void news_req(int x, int y) { record("news_req"); }
	public static void news_release() { record("news_release"); }
	public static void news_release2() { record("news_release2"); }

	// analytics
	public static void analytics_create() { record("analytics_create"); }
	public static void analytics_destroy() { record("analytics_destroy"); }
	public static void analytics_send(string category, string action, string label, long value)
	{
		record("analytics_send " + category + " " + action + " " + label + " " + value);
	}
}
