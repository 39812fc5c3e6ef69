using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
#if UNITY_EDITOR
#endif

using SysObject = System.Object;

public partial class gameSystem
{
	private void btl_chr_2d_pos_set(GameLib app,int idx,int obj_idx)
	{
		Vector3 screenPos=new Vector3(0.0f,0.0f,0.0f);
		
		if(GSYS.cobj_data_obj[obj_idx]!=null)
		{
			screenPos=gcam.GetComponent<Camera>().WorldToViewportPoint(GSYS.cobj_data_obj[obj_idx].transform.position);
		}
		else if(idx<app.btl_ply_max)
		{
			screenPos.x=cpos_tbl[idx*2];
			screenPos.y=cpos_tbl[idx*2+1];
		}
		else
		{
			screenPos.x=cpos_tbl[(app.btl_chr_area[idx]-5)*2];
			screenPos.y=cpos_tbl[(app.btl_chr_area[idx]-5)*2+1];
		}
		
		app.btl_chr_down_x[idx]=(short)(screenPos.x*screen_width);
		app.btl_chr_down_y[idx]=(short)((1.0f-screenPos.y)*screen_height);
		
		app.btl_chr_cen_x[idx]=app.btl_chr_down_x[idx];
		app.btl_chr_cen_y[idx]=(short)(app.btl_chr_down_y[idx]-(app.btl_chr_height[idx]>>1));
	}
}
