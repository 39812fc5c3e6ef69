/*
 * Turns device tilt readings, on-screen analog pad touches and back/menu events into the per-frame
 * key bitmasks of gameWork and gameLibWork, and keeps the rectangles for drag areas. key_ctrl runs
 * once per frame. It refreshes the soft-label flags and calls sys_katamui_sensor_ctrl, which
 * compares the current tilt against a base captured during a short wait. It then merges the analog
 * direction flags with sys_key_ctrl output and builds trigger masks in _key_set and _key_make.
 * Back and menu events only queue bits in backKeyTrg and menuKeyTrg, which the next _key_make
 * folds in and clears. Touch events arrive in a two-bank buffer that sys_touch_ctrl replays bank
 * by bank.
 */
using UnityEngine;
using sys = gameSystem;
using System;

using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;


public partial class gameSystem
{
#region SENSOR

/// <summary>
/// Resets the tilt work to neutral, stores the dead zones (asobix for the up/down offset, asobiy
/// for the left/right offset), then runs one sensor pass so the key mask starts at zero.
/// </summary>
public void sys_katamuki_init(int asobix, int asobiy)
{
    int ix;

    // 9999 marks "no base reading yet"; sys_katamui_sensor_ctrl recaptures the base while this
    // mark or init_wait is set.
    _sys_katamuki.x = 9999;
    _sys_katamuki.init_wait = 10;
    for( ix=0; _sys_katamuki.x == 9999 && ix < 5000; ix++ )
    {
    }
    _katamuki_key_work.now_degx = _katamuki_key_work.now_degy = _katamuki_key_work.now_degz = 0;
    _katamuki_key_work.base_degx = _katamuki_key_work.base_degy = _katamuki_key_work.base_degz = 0;
    _katamuki_key_work.mv_degx = _katamuki_key_work.mv_degy = _katamuki_key_work.mv_degz = 0;
    _katamuki_key_work._katamuki_key = 0;
    _katamuki_key_work._key_asobix = asobix;
    _katamuki_key_work._key_asobiy = asobiy;
    // Positions start at 9999 on every axis, the same no-reading mark used for _sys_katamuki.x.
    _katamuki_key_work._katamuki_key_pos.x = _katamuki_key_work._katamuki_key_pos.y = _katamuki_key_work._katamuki_key_pos.z = (float)9999;
    _katamuki_key_work._katamuki_key_pos_old.x = _katamuki_key_work._katamuki_key_pos_old.y = _katamuki_key_work._katamuki_key_pos_old.z = (float)9999;
    _katamuki_key_work._katamuki_key_move_spd.x = _katamuki_key_work._katamuki_key_move_spd.y = _katamuki_key_work._katamuki_key_move_spd.z = (float)0;
    _katamuki_key_work._katamuki_power_right_left = 0;
    _katamuki_key_work._katamuki_power_up_down = 0;
    sys_katamui_sensor_ctrl();
}

/// <summary>
/// With the start at (0,0), as every caller in this file passes, the result is Atan2(ex, ey) in
/// radians. The angle is measured from the +y axis toward +x and lies in -PI..PI.
/// </summary>
public float line_rad_get(int sx, int sy, int ex, int ey)
{
    float rad;

    sx = ex-sx;
    sy = ey-sy;
    rad = Mathf.Atan2((float)sx, (float)ey);
    return rad;
}

/// <summary>
/// Scales each axis by 1000 to integers, then turns three axis pairs into angles of 0..359 degrees.
/// Worked example for index 1: x=1000, z=0 gives Atan2(1000,0)=PI/2, which is 90, and +180 gives
/// 270. Index 0 uses x against the x/z length signed by y, so the sign of y picks the half plane.
/// </summary>
public void sys_katamuki_deg_calc(KATAMUKI katamuki, short[] degxyz)
{
    int x, y, z, sub_rx, sub_ry, sub_rz;

    x = (int)(katamuki.x*1000);
    sub_rx = x >= 0 ? 1 : -1;
    y = (int)(katamuki.y*1000);
    sub_ry = y >= 0 ? 1 : -1;
    z = (int)(katamuki.z*1000);
    sub_rz = z >= 0 ? 1 : -1;
    degxyz[0] = (short)(line_rad_get(0,0, x, sub_ry*(int)Mathf.Sqrt((x*x)+(z*z)))*180f/PI);
    // Adding 180 moves the -180..180 range to 0..360, and the modulo folds 360 back to 0.
    degxyz[0] += 180;
    while( degxyz[0] < 0 )
    {
        degxyz[0] += 360;
    }
    degxyz[0] %= 360;
    degxyz[1] = (short)(line_rad_get(0,0, x,z)*180f/PI);
    degxyz[1] += 180;
    while( degxyz[1] < 0 )
    {
        degxyz[1] += 360;
    }
    degxyz[1] %= 360;
    degxyz[2] = (short)(line_rad_get(0,0, z,y)*180f/PI);
    degxyz[2] += 180;
    while( degxyz[2] < 0 )
    {
        degxyz[2] += 360;
    }
    degxyz[2] %= 360;
}

/// <summary>
/// Same conversion as sys_katamuki_deg_calc except that index 0 is taken from x against y. The
/// sensor pass stores its result as the nor_deg values.
/// </summary>
public void sys_katamuki_deg_calc2(KATAMUKI katamuki, short[] degxyz)
{
    int x, y, z, sub_rx, sub_ry, sub_rz;

    x = (int)(katamuki.x*1000);
    sub_rx = x >= 0 ? 1 : -1;
    y = (int)(katamuki.y*1000);
    sub_ry = y >= 0 ? 1 : -1;
    z = (int)(katamuki.z*1000);
    sub_rz = z >= 0 ? 1 : -1;

    degxyz[0] = (short)(line_rad_get(0,0, x,y)*180f/PI);
    degxyz[0] += 180;
    while( degxyz[0] < 0 )
    {
        degxyz[0] += 360;
    }
    degxyz[0] %= 360;
    degxyz[1] = (short)(line_rad_get(0,0, x,z)*180f/PI);
    degxyz[1] += 180;
    while( degxyz[1] < 0 )
    {
        degxyz[1] = 360;
    }
    degxyz[1] %= 360;
    degxyz[2] = (short)(line_rad_get(0,0, z,y)*180f/PI);
    degxyz[2] += 180;
    while( degxyz[2] < 0 )
    {
        degxyz[2] += 360;
    }
    degxyz[2] %= 360;
}

/// <summary>
/// Produces the same three angles as sys_katamuki_deg_calc2, all from the x/y, x/z and z/y pairs.
/// </summary>
public void sys_katamuki_nor_deg_calc(KATAMUKI katamuki, short[] degxyz)
{
    int x, y, z, sub_rx, sub_ry, sub_rz;

    x = (int)(katamuki.x*1000);
    sub_rx = x >= 0 ? 1 : -1;
    y = (int)(katamuki.y*1000);
    sub_ry = y >= 0 ? 1 : -1;
    z = (int)(katamuki.z*1000);
    sub_rz = z >= 0 ? 1 : -1;

    degxyz[0] = (short)(line_rad_get(0,0, x,y)*180f/PI);
    degxyz[0] += 180;
    while( degxyz[0] < 0 )
    {
        degxyz[0] += 360;
    }
    degxyz[0] %= 360;
    degxyz[1] = (short)(line_rad_get(0,0, x,z)*180f/PI);
    degxyz[1] += 180;
    while( degxyz[1] < 0 )
    {
        degxyz[1] += 360;
    }
    degxyz[1] %= 360;
    degxyz[2] = (short)(line_rad_get(0,0, z,y)*180f/PI);
    degxyz[2] += 180;
    while( degxyz[2] < 0 )
    {
        degxyz[2] += 360;
    }
    degxyz[2] %= 360;
}

/// <summary>
/// Returns the signed shortest turn from sdeg to ddeg, in -179..180. Example: 350 to 10 gives a=340
/// and b=20, so the result is +20. 10 to 350 gives a=20, so it is -20. Equal inputs give 0, and an
/// exact half turn always comes back as +180.
/// </summary>
public int deg_ofs_calc(int sdeg, int ddeg)
{
    int a, b;

    if( sdeg > ddeg )
    {
        a = sdeg-ddeg;
        b = (360-sdeg)+ddeg;
        if( a < b )
        {
            return (-a);
        }
        return b;
    }
    else
    {
        a = sdeg+(360-ddeg);
        b = ddeg-sdeg;
        if( a < b )
        {
            return (-a);
        }
        return b;
    }
}

/// <summary>
/// Magnitude of the shortest turn computed as in deg_ofs_calc. For example, 350 and 10 give 20 in
/// either order.
/// </summary>
public int abs_deg_ofs_calc(int sdeg, int ddeg)
{
    int a, b;

    if( sdeg > ddeg )
    {
        a = sdeg-ddeg;
        b = (360-sdeg)+ddeg;
        if( a < b )
        {
            return (a >= 0) ? a : -a;
        }
        return (b >= 0) ? b : -b;
    }
    else
    {
        a = sdeg+(360-ddeg);
        b = ddeg-sdeg;
        if( a < b )
        {
            return (a >= 0) ? a : -a;
        }
        return (b >= 0) ? b : -b;
    }
}

/// <summary>
/// Forces the next sensor pass to recapture the base reading and restart the 10-pass wait. It also
/// clears sensor_data_in, so passes return early until new data sets it again.
/// </summary>
public void sys_katamuki_deg_init()
{
    sensor_data_in = 0;
    _sys_katamuki.x = 9999;
    _sys_katamuki.init_wait = 10;
}

/// <summary>
/// Returns 1 while the base-capture wait is still counting, otherwise 0.
/// </summary>
public int sys_katamui_sensor_init_chk()
{
    if( _sys_katamuki.init_wait > 0 )
    {
        return 1;
    }
    return 0;
}

/// <summary>
/// Returns 1 only when all three angles fall inside the accepted windows: x within 90 of 0, y at or
/// below KEY_DIR_31 or at least 295, and z between KEY_DIR_16 and 70.
/// </summary>
public int chk_sensor_deg(int degx, int degy, int degz)
{
    if( degx <= 90 || degx >= 270 )
    {
        if( degy <= KEY_DIR_31 || degy >= 295 )
        {
            if( degz >= KEY_DIR_16 && degz <= 70 )
            {
                return 1;
            }
        }
    }
    return 0;
}

/// <summary>
/// Builds _katamuki_key from the tilt. It needs sensor_data_in to be nonzero, otherwise the key
/// stays cleared. During the wait, every pass copies the current reading in as the base. After the
/// wait, each axis offset from the base is tested against its dead zone.
/// </summary>
public void sys_katamui_sensor_ctrl()
{
    int ix, iy, iz;
    int sx, sy, sz;
    short up, uv, uaa;
    short[] degxyz = new short[3];

    _katamuki_key_work._katamuki_key = 0;
    if( sensor_data_in == 0 )
    {
        return;
    }
    if( _sys_katamuki.x == 9999 || _sys_katamuki.init_wait > 0 )
    {
        // The base is rewritten on each waiting pass, so the base kept is the reading from the
        // last pass before init_wait reaches 0.
        _sys_katamuki = _sys_now_katamuki;
        sys_katamuki_deg_calc(_sys_katamuki, degxyz);
        _katamuki_key_work.base_degx = degxyz[0];
        _katamuki_key_work.base_degy = degxyz[1];
        _katamuki_key_work.base_degz = degxyz[2];
        sys_katamuki_deg_calc(_sys_now_katamuki, degxyz);
        _katamuki_key_work.now_degx = degxyz[0];
        _katamuki_key_work.now_degy = degxyz[1];
        _katamuki_key_work.now_degz = degxyz[2];
        _katamuki_key_work.mv_degx = _katamuki_key_work.now_degx;
        _katamuki_key_work.mv_degy = _katamuki_key_work.now_degy;
        _katamuki_key_work.mv_degz = _katamuki_key_work.now_degz;
        sys_katamuki_deg_calc2(_sys_now_katamuki, degxyz);
        _katamuki_key_work.nor_degx = degxyz[0];
        _katamuki_key_work.nor_degy = degxyz[1];
        _katamuki_key_work.nor_degz = degxyz[2];
        if( chk_sensor_deg(_katamuki_key_work.nor_degx, _katamuki_key_work.nor_degy, _katamuki_key_work.nor_degz) != 0 )
        {
        }
    }
    // With init_wait 10, passes 1 to 10 only capture the base, and key decisions start on pass 11.
    // Passes that return early for lack of sensor data do not count.
    if( _sys_katamuki.init_wait > 0 )
    {
        _sys_katamuki.init_wait--;
    }
    else
    {
        if( _sys_katamuki.x != 9999 )
        {
            sys_katamuki_deg_calc(_sys_now_katamuki, degxyz);
            _katamuki_key_work.now_degx = degxyz[0];
            _katamuki_key_work.now_degy = degxyz[1];
            _katamuki_key_work.now_degz = degxyz[2];
            // Each offset is the signed shortest turn from the current angle to the base angle.
            // The ix/iy/iz copies are made absolute below, while sx/sy/sz keep the sign that picks
            // the direction.
            ix = sx = deg_ofs_calc(_katamuki_key_work.now_degx, _katamuki_key_work.base_degx);
            iy = sy = deg_ofs_calc(_katamuki_key_work.now_degy, _katamuki_key_work.base_degy);
            iz = sz = deg_ofs_calc(_katamuki_key_work.now_degz, _katamuki_key_work.base_degz);
            if( ix < 0 )
            {
                ix *= -1;
            }
            if( iy < 0 )
            {
                iy *= -1;
            }
            if( iz < 0 )
            {
                iz *= -1;
            }
            _katamuki_key_work._katamuki_key = 0;
            // Example: base z 180 and now z 200 give an offset of -20. With asobiy 15, that sets
            // LEFT with a power of 20. The power field keeps its previous value while the tilt
            // stays inside the dead zone.
            if( iz >= _katamuki_key_work._key_asobiy )
            {
                if( sz < 0 )
                {
                    _katamuki_key_work._katamuki_key |= DEF_KEY_LEFT;
                }
                else
                {
                    _katamuki_key_work._katamuki_key |= DEF_KEY_RIGHT;
                }
                if( sz < 0 )
                {
                    _katamuki_key_work._katamuki_key |= DEF_KEY_LEFT;
                }
                else
                {
                    _katamuki_key_work._katamuki_key |= DEF_KEY_RIGHT;
                }
                _katamuki_key_work._katamuki_power_right_left = (short)iz;
            }
            // When a left/right bit is already set, the up/down dead zone is rescaled to
            // KEY_ALL_WORK_IDX percent of asobix before the x test.
            int kx = _katamuki_key_work._key_asobix;
            if( (_katamuki_key_work._katamuki_key & (DEF_KEY_LEFT|DEF_KEY_RIGHT)) != 0 )
            {
                kx = (kx*KEY_ALL_WORK_IDX)/100;
            }
            if( ix >= kx )
            {
                if( sx < 0 )
                {
                    _katamuki_key_work._katamuki_key |= DEF_KEY_DOWN;
                }
                else
                {
                    _katamuki_key_work._katamuki_key |= DEF_KEY_UP;
                }
                _katamuki_key_work._katamuki_power_up_down = (short)ix;
            }
        }
        else
        {
            _katamuki_key_work._katamuki_key = 0;
        }
    }
}

#endregion // SENSOR

#region KEY

/// <summary>
/// Clears the message, then for modes 256 and 768 with key_idx in the analog range
/// KEY_DIR_ANA_ALL..KEY_DIR_ANA_ALL4, copies that key's slot-2 position into the gauge arrays. The
/// gauge index is key_idx minus KEY_DIR_ANA_ALL. Modes 512 and 1024 change nothing.
/// </summary>
public void key_on_proc(int key_idx, int key_mode)
{
    int ix = 0;
    int ity;

    gameWork.msg = string.Empty;
    ity = 0;
    switch( key_mode )
    {
    case 256:
        if( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 )
        {
            ity = 1;
            ix = key_idx-KEY_DIR_ANA_ALL;
        }
        break;
    case 512:
    case 1024:
        break;
    case 768:
        if( key_idx >= KEY_DIR_ANA_ALL && key_idx <= KEY_DIR_ANA_ALL4 )
        {
            ity = 1;
            ix = key_idx-KEY_DIR_ANA_ALL;
        }
        break;
    }
    if( ity != 0 )
    {
        shared_data.analog_gage_x_w[ix] = sys_button_set_move[key_idx,2,0];
        shared_data.analog_gage_y_w[ix] = sys_button_set_move[key_idx,2,1];
    }
}

public void key_on_proc_menu(int key_idx, int key_mode)
{
}

/// <summary>
/// Converts a touch on an analog pad into one of eight direction masks. Mode _KEY_DIR_SOFT1 reads
/// position slot 0 and mode 768 reads slot 2. Modes 512 and _KEY_DIR_SELECT clear the shared
/// direction flags, and other modes do nothing.
/// </summary>
public void key_on_proc_ana(int key_idx, int key_mode)
{
    int ix = 0;
    int ccx, ccy, ccz, ccw, dis, deg;
    long key, keyw;
    int ity, max;
    long mode = key_mode;

    ity = 0;
    if( mode == _KEY_DIR_SOFT1 )
    {
        ity = 1;
        ix = 0;
    }
    else if( mode == 768 )
    {
        ity = 2;
        ix = 2;
    }
    else if( mode == 512 || mode == _KEY_DIR_SELECT )
    {
        shared_data.analog_key_dir_flg = 0;
        shared_data.analog_key_dir_flg_old = 0;
        shared_data.analog_key_dir_idx_old = 0;
    }
    if( ity != 0 )
    {
        // Pad centre from the key rectangle fields: column 4/5 minus column 8/9, plus half of the
        // sum of 6/7 and 8/9.
        ccx = (int)(sys_button_key[key_idx,4]-sys_button_key[key_idx,8]+((sys_button_key[key_idx,6]+sys_button_key[key_idx,8])/2));
        ccy = (int)(sys_button_key[key_idx,5]-sys_button_key[key_idx,9]+((sys_button_key[key_idx,7]+sys_button_key[key_idx,9])/2));
        ccz = sys_button_set_move[key_idx,ix,0]-ccx;
        ccz = ccz >= 0 ? ccz : (-ccz);
        ccw = sys_button_set_move[key_idx,ix,1]-ccy;
        ccw = ccw >= 0 ? ccw : (-ccw);
        dis = (int)Mathf.Sqrt(ccz*ccz+ccw*ccw);
        // Column 6 serves as the radius. A touch farther from the centre than that goes to the
        // else part and clears the direction.
        if( dis >= 0 && dis <= sys_button_key[key_idx,6] )
        {
            key = 0;
            max = 8;
            dis = get_distance(ccx,ccy, sys_button_set_move[key_idx,ix,0], sys_button_set_move[key_idx,ix,1]);
            // Inside the inner dead zone (KEY_DIR_6 or KEY_DIR_8, chosen by the japan flag), the
            // last direction is published once more and old_key is cleared. The method returns
            // without a new angle.
            if( japan != false )
            {
                if( dis < KEY_DIR_6 )
                {
                    shared_data.analog_key_dir_flg = old_key;
                    shared_data.analog_key_dir_flg_old = old_key;
                    old_key = 0;
                    return;
                }
            }
            else
            {
                if( dis < KEY_DIR_8 )
                {
                    shared_data.analog_key_dir_flg = old_key;
                    shared_data.analog_key_dir_flg_old = old_key;
                    old_key = 0;
                    return;
                }
            }
            deg = search_deg4096(ccx,ccy, sys_button_set_move[key_idx,ix,0], sys_button_set_move[key_idx,ix,1]); //0-4096の値
            shared_data.key_deg = deg;
            gameWork.key_dis = 1000;

            if( max == 4 )
            {
                deg += 4096/max/2;
                while( deg < 0 )
                {
                    deg += 4096;
                }
                while( deg >= 4096 )
                {
                    deg -= 4096;
                }
                keyw = deg%(4096/max);
                deg = deg/(4096/max);
                if( max == 4 )
                {
                    deg *= 2;
                }

                switch( deg )
                {
                case 0: key |= DEF_KEY_UP;break;
                case 1: key |= DEF_KEY_UP|DEF_KEY_RIGHT;break;
                case 2: key |= DEF_KEY_RIGHT;break;
                case 3: key |= DEF_KEY_DOWN|DEF_KEY_RIGHT;break;
                case 4: key |= DEF_KEY_DOWN;break;
                case 5: key |= DEF_KEY_DOWN|DEF_KEY_LEFT;break;
                case 6: key |= DEF_KEY_LEFT;break;
                case 7: key |= DEF_KEY_UP|DEF_KEY_LEFT;break;
                }
            }
            else
            {
                // The circle is split into sectors that alternate between widths E_DIR_4DIR and
                // E_DIR_8DIR, clockwise from UP. Shifting deg by half an E_DIR_4DIR width centres
                // the UP sector on angle 0, and anything past the seventh boundary wraps to
                // UP|LEFT.
                int dir_up, dir_left;
                
                dir_up = E_DIR_8DIR;
                dir_left = E_DIR_4DIR;
                deg += dir_left/2;
                while( deg < 0 )
                {
                    deg += 4096;
                }
                while( deg >= 4096 )
                {
                    deg -= 4096;
                }
                if( deg < dir_left )
                {
                    key |= DEF_KEY_UP;
                }
                else if( deg < dir_left+dir_up )
                {
                    key |= DEF_KEY_UP|DEF_KEY_RIGHT;
                }
                else if( deg < dir_left+dir_up+dir_left )
                {
                    key |= DEF_KEY_RIGHT;
                }
                else if( deg < dir_left+dir_up+dir_left+dir_up )
                {
                    key |= DEF_KEY_DOWN|DEF_KEY_RIGHT;
                }
                else if( deg < dir_left+dir_up+dir_left+dir_up+dir_left )
                {
                    key |= DEF_KEY_DOWN;
                }
                else if( deg < dir_left+dir_up+dir_left+dir_up+dir_left+dir_up )
                {
                    key |= DEF_KEY_DOWN|DEF_KEY_LEFT;
                }
                else if( deg < dir_left+dir_up+dir_left+dir_up+dir_left+dir_up+dir_left )
                {
                    key |= DEF_KEY_LEFT;
                }
                else
                {
                    key |= DEF_KEY_UP|DEF_KEY_LEFT;
                }
            }
            old_key = key;
            shared_data.analog_key_dir_flg = key;
            shared_data.analog_key_dir_flg_old = key;
            // In this branch the value stored is the shifted 0..4095 angle, not a sector number.
            shared_data.analog_key_dir_idx_old = deg;
        }
        else
        {
            // An index of -1 marks that the last touch was outside the pad, and all flags end
            // cleared here.
            if( shared_data.analog_key_dir_idx_old != -1 )
            {
                shared_data.analog_key_dir_flg = shared_data.analog_key_dir_flg_old;
            }
            old_key = 0;
            shared_data.analog_key_dir_idx_old = -1;
            shared_data.analog_key_dir_flg = 0;
            shared_data.analog_key_dir_flg_old = 0;
        }
    }
}

/// <summary>
/// Returns 1 when any tracked pointer slot (old_mv_x not -1) has its old_mv_x2/old_mv_y2 point
/// inside the half-open box [sx,ex) by [sy,ey), otherwise 0.
/// </summary>
private int last_move_chk(int sx, int sy, int ex, int ey)
{
    int i;
    
    for( i=0; i < 3 ; i++ )
    {
        if( old_mv_x[i] != -1 )
        {
            if( sx <= old_mv_x2[i] && ex > old_mv_x2[i] && sy <= old_mv_y2[i] && ey > old_mv_y2[i] )
            {
                return 1;
            }            
        } 
    }
    return 0;
}

/// <summary>
/// Matches a touch at (x,y) to one of the three pointer slots. (0,0) counts as no pointer and gives
/// -1. An active slot within ofs+ofs_add on both axes is returned at once. Example: a slot at
/// (100,100), a touch at (104,97) and ofs 5 give differences of 4 and 3, so the result is that
/// slot.
/// </summary>
private int getPointerId(int x, int y, int ofs, int ofs_add)
{
    int i, shortlen_i, abs_x, abs_y, ofs_chk, empty_idx;
    float shortlen;
    
    if( x == 0 && y == 0 )
    {
        return -1; // ポインタ未検出
    }
    shortlen = 9999;
    shortlen_i = -1;
    empty_idx = -1;
    ofs_chk = ofs + ofs_add;
    for( i=0 ; i < 3; i++ )
    {
        if( old_mv_x[i] == -1 )
        {
            if( empty_idx == -1 )
            {
                empty_idx = i;
            }
        }
        else
        {
            abs_x = old_mv_x[i]-x;
            if( abs_x < 0 )
            {
                abs_x *= -1;
            }
            abs_y = old_mv_y[i]-y;
            if( abs_y < 0 )
            {
                abs_y *= -1;
            }
            if( abs_x <= ofs_chk && abs_y <= ofs_chk )
            {
                return i;
            }
            // Nearest-slot fallback uses the sum of the x and y differences.
            int up = (int)(abs_x+abs_y);
            if( shortlen > up )
            {
                shortlen_i = i;
                shortlen = up;
            }
        }
    }
    // With ofs 0 the nearest active slot is returned, or -1 when none is active. Otherwise the
    // first free slot is preferred, and the nearest slot is used only when none is free.
    if( ofs == 0 )
    {
        return shortlen_i;
    }
    if( empty_idx == -1 )
    {
        return shortlen_i;
    }
    return empty_idx;
}

/// <summary>
/// Replays the touch events queued in the bank filled last frame, while new events go to the other
/// bank, whose counters are zeroed here. Column 0 of each event picks the handler: 0 means on, 1
/// move and 2 off.
/// </summary>
private void sys_touch_ctrl()
{
    int ix;
    int chk;
    int mx, my, mx2, my2;

    old_ev_time++;
    key_up_down_flg = 0;
    key_ctrl_move_flg = 1;
    sys_touch_now_idx = sys_touch_swap; // 1:0 0:1
    sys_touch_swap = (sys_touch_swap+1)&0x1;
    sys_touch_on_cnt[sys_touch_swap] = 0;
    sys_touch_off_cnt[sys_touch_swap] = 0;
    in_key_work = out_key_work = 0;
    key_reset_buff_idx = 0;
    for( ix=0 ; ix < sys_touch_on_cnt[sys_touch_now_idx] ; ix++ )
    {
        if( sys_touch_on_buff[sys_touch_now_idx,ix,0] == 0 )
        {
            sys_key_button_on(sys_touch_on_buff[sys_touch_now_idx,ix,1],sys_touch_on_buff[sys_touch_now_idx,ix,2],1);
        }
        else if( sys_touch_on_buff[sys_touch_now_idx,ix,0] == 1 )
        {
            sys_key_button_move(sys_touch_on_buff[sys_touch_now_idx,ix,1],sys_touch_on_buff[sys_touch_now_idx,ix,2],1);
        }
        else if( sys_touch_on_buff[sys_touch_now_idx,ix,0] == 2 )
        {
            sys_key_button_off(sys_touch_on_buff[sys_touch_now_idx,ix,1],sys_touch_on_buff[sys_touch_now_idx,ix,2],1);
        }
    }
    // A column-4 value of -1 means the move pad has no rectangle. Otherwise, when no tracked
    // pointer is inside the pad and a direction is still set, the direction flags and the first
    // two sys_on_key_buff entries are cleared.
    if( sys_button_key[KEY_DIR_MOVE,4] != -1 )
    {
        mx = (int)sys_button_key[KEY_DIR_MOVE,4];
        my = (int)sys_button_key[KEY_DIR_MOVE,5];
        mx2 = mx+(int)sys_button_key[KEY_DIR_MOVE,6];
        my2 = my+(int)sys_button_key[KEY_DIR_MOVE,7];
        chk = last_move_chk(mx,my,mx2,my2);
        if( chk == -1 || (chk == 0 && shared_data.analog_key_dir_flg != 0) )
        {
            shared_data.analog_key_dir_flg = 0;
            shared_data.analog_key_dir_flg_old = 0;
            shared_data.analog_key_dir_idx_old = 0;
            for( ix=0; ix < 2; ix++ )
            {
                sys_on_key_buff[ix] = 0;
            }
        }
    }
    key_ctrl_move_flg = 0;
}

/// <summary>
/// Per-frame input step. The order matters: soft labels, then the buffer swap, then analog and
/// tilt, then sys_key_ctrl. _key_set must run before _key_make so that the trigger masks see this
/// frame's keys.
/// </summary>
private void key_ctrl()
{
    int ix;

    shared_data.analog_gage_y = shared_data.analog_gage_y_w[0];
    gameLibWork.menu_return[0] = gameLibWork.menu_return[1] = 0;
    gameLibWork.menu_end[0] = gameLibWork.menu_end[1] = 0;
    // Slot 0 marks a return for either of its two return labels or BACK, and an end for its end
    // label or EXIT. Slot 1 accepts only one return label besides BACK.
    if( gameLibWork.soft_label[0] != null )
    {
        if( gameLibWork.soft_label[0] == "戻る" || gameLibWork.soft_label[0] == "やめる"  )
        {
            gameLibWork.menu_return[0] = 1;
        }
        if( gameLibWork.soft_label[0] == "終了" )
        {
            gameLibWork.menu_end[0] = 1;
        }
        if( gameLibWork.soft_label[0] == "BACK" )
        {
            gameLibWork.menu_return[0] = 1;
        }
        if( gameLibWork.soft_label[0] == "EXIT" )
        {
            gameLibWork.menu_end[0] = 1;
        }
    }
    if( gameLibWork.soft_label[1] != null )
    {
        if( gameLibWork.soft_label[1] == "戻る" )
        {
            gameLibWork.menu_return[1] = 1;
        }
        if( gameLibWork.soft_label[1] == "終了" )
        {
            gameLibWork.menu_end[1] = 1;
        }
        if( gameLibWork.soft_label[1] == "BACK" )
        {
            gameLibWork.menu_return[1] = 1;
        }
        if( gameLibWork.soft_label[1] == "EXIT" )
        {
            gameLibWork.menu_end[1] = 1;
        }
    }
    ix = sys_key_buff_idx_chg();
    if( chk_key_req_ana() == 0 )
    {
        shared_data.analog_key_dir_flg = 0;
    }
    sys_katamui_sensor_ctrl();
    gameWork.key = shared_data.analog_key_dir_flg;
    long kup;
    // A result of -1 from sys_key_ctrl discards every key and trigger for this frame.
    long krt = sys_key_ctrl(ix,out kup);
    if( krt == -1)
    {
        shared_data.analog_key_dir_flg = 0;
        gameWork.key = 0;
        gameWork.key_trg = 0;
        gameLibWork.joyTrg = 0;
        gameLibWork.joyNowTrg = 0;
        krt = 0;
        kup = 0;
    }
    gameWork.key |= krt;
    gameWork.up_key = kup;
    _key_set(gameLibWork,gameWork.key,gameWork.up_key);
    _key_make(gameLibWork);
    gameWork.key_trg = gameLibWork.joyTrg;
    if( shared_data.not_sel_cnt > 0 )
    {
        shared_data.not_sel_cnt--;
    }
    // Holding any DEF_KEY_MOVE bit drops the remembered analog direction, so a later dead-zone
    // touch cannot republish it.
    if( (gameLibWork.joy&sys.DEF_KEY_MOVE) != 0 )
    {
        old_key = 0;
    }
    if( pinch_flg != 0 )
    {
    }
}

/// <summary>
/// Saves the previous held mask before overwriting it, and stores the release mask that _key_make
/// uses to build joyTrg.
/// </summary>
public void _key_set(GameLib app, long now_key, long up_key)
{
    app.joyKeyOld = app.joy;
    app.joy = now_key;
    app.joyOffTrg = up_key;
}

/// <summary>
/// Builds the edge masks. joyTrg first takes the bits pressed now but not last frame. For example,
/// old 01 and now 11 give 10. joyNowTrg keeps that press edge. joyTrg is then rebuilt from
/// joyOffTrg &amp; joy plus any queued back or menu bits, and those queued bits are cleared once
/// used.
/// </summary>
public void _key_make(GameLib app)
{
    long joy;

    joy = app.joy;
    app.joyTrg = (joy ^ app.joyOld) & joy;
    long tmp_trg = app.joyTrg;
    app.joyAdd = joy | app.joyOld;
    app.joyAddTrg = (app.joyAdd ^ app.joyAddOld) & app.joyAdd;
    // backKeyOnFlg is raised only when a back bit is queued and onKeyEventBack set backKeyPadFlg
    // since the last call. Both flags are then consumed.
    backKeyOnFlg = 0;
    if( backKeyTrg != 0 && backKeyPadFlg != 0 )
    {
        backKeyOnFlg = 1;
    }
    backKeyPadFlg = 0;
    app.joyNowTrg = app.joyTrg;
    app.joyTrg = app.joyOffTrg & app.joy;
    app.joyTrg |= backKeyTrg;
    backKeyTrg = 0;
    app.joyTrg |= menuKeyTrg;
    menuKeyTrg = 0;
    app.joyJustTrg = app.joyTrg;
    // While either flip counter is nonzero, all input is zeroed and joy_wait is set to 7. After
    // the counters clear, six more calls stay zeroed, and input returns on the call that brings
    // joy_wait to 0.
    if( gameLibWork.not_flip_cnt != 0 || gameLibWork.not_flip_cnt_w != 0 )
    {
        app.joyTrg = 0;
        app.joy = 0;
        app.joy_wait = 7;
        app.joyAdd = 0;
        app.joyAddTrg = 0;
        app.joyNowTrg = 0;
    }
    else if( app.joy_wait > 0 )
    {
        app.joy_wait--;
        if( app.joy_wait > 0 )
        {
            app.joyTrg = 0;
            app.joy = 0;
            app.joyAdd = 0;
            app.joyAddTrg = 0;
            app.joyNowTrg = 0;
        }
    }
    // The old masks take the raw joy, not the zeroed one, so a key held through a suppressed
    // period gives no press edge when input returns.
    app.joyAddOld = app.joyAdd;
    app.joyOld = joy;
}

/// <summary>
/// Queues exactly one back action, chosen by priority: the slot-0 return label, the slot-1 return
/// label, an open dialog or return-select, a pending backKeyChk, and finally, for mode 0 only, the
/// social request or the game-end state. The queued bit is read by the next _key_make.
/// </summary>
public void onKeyEventBack(int mode) // onKeyEventBack
{
    int psw = 0;
    if( gameLibWork.menu_return[0] == 1 )
    {
        backKeyTrg |= _KEY_DIR_SOFT1;
        psw = 1;
    }
    else if( gameLibWork.menu_return[1] == 1 )
    {
        backKeyTrg |= 512;
        psw = 1;
    }
    else if( gameLibWork.dialogFlg != 0 ||
             gameLibWork.ret_sel_flg != 0 )
    {
        backKeyTrg |= _KEY_DIR_SELECT;
        psw = 1;
    }
    else if( backKeyChk != 0 )
    {
        backKeyTrg |= backKeyChk;
        backKeyChk = 0;
        psw = 1;
    }
    else if( mode == 0 )
    {
        int sw = 0;
        if( twitter_req_stat != 0 )
        {
            backKeyTrg |= _KEY_DIR_SOFT1;
            sw = 1;
        }
        if( sw == 0 )
        {
            // game_end_flg 0 with back enabled moves to 1 and holds input for 3 frames. Values
            // above 2 other than 5 move to 4, and in phase 7 the key work and cursor position are
            // also reset.
            if( gameLibWork.game_end_flg == 0 && back_enable_flg != 0 )
            {
                gameLibWork.game_end_flg = 1;
                gameLibWork.joy_wait = 3;
            }
            else if( gameLibWork.game_end_flg > 2 && gameLibWork.game_end_flg != 5 )
            {
                gameLibWork.game_end_flg = 4;
                if( gameLibWork.gamPha == 7 )
                {
                    sys_key_work_init();
                    check_dem_key_csr_pos_set(gameLibWork.selNum, -1);
                }
            }
        }
    }
    backKeyPadFlg = 1;
}

/// <summary>
/// Moves a pending menu key into menuKeyTrg, and _key_make clears it after adding it to joyTrg.
/// </summary>
public void onKeyEventMenu() // onKeyEventMenu
{
    if( shared_data.menuKeyChk != 0 )
    {
        menuKeyTrg |= shared_data.menuKeyChk;
        shared_data.menuKeyChk = 0;
    }
}

#endregion //KEY

#region DRAG

/// <summary>
/// Puts all three drag slots into the unset state, with no start, end or bound pointer (-1) and a
/// wait of 5.
/// </summary>
public void drag_area_init()
{
    int ix;

    for( ix=0 ; ix < 3 ; ix++ )
    {
        drag_set_flg[ix] = 0;
        drag_reset_flg[ix] = 0;
        drag_start_x[ix] = drag_start_y[ix] = -1;
        drag_end_x[ix] = drag_end_y[ix] = -1;
        drag_idx[ix] = -1;
        drag_mode[ix] = 0;
        drag_time[ix] = 0;
        drag_key_area_max[ix] = 0;
        drag_wait[ix] = 5;
        drag_sub_dist_x[ix] = drag_sub_dist_y[ix] = 0;
    }
}

/// <summary>
/// Only marks the slots. drag_area_clr does the clearing, and a slot set again in between keeps its
/// data.
/// </summary>
public void drag_area_reset()
{
    int ix;
    
    for( ix=0 ; ix < 3 ; ix++ )
    {
        drag_reset_flg[ix] = 1;
    }
}

/// <summary>
/// Clears only slots that are both set and marked by drag_area_reset, restoring the same defaults
/// as drag_area_init except the reset mark.
/// </summary>
public void drag_area_clr()
{
    int ix;
    
    for( ix=0 ; ix < 3 ; ix++ )
    {
        if( drag_set_flg[ix] == 1 && drag_reset_flg[ix] == 1 )
        {
            drag_set_flg[ix] = 0;
            drag_start_x[ix] = drag_start_y[ix] = -1;
            drag_end_x[ix] = drag_end_y[ix] = -1;
            drag_idx[ix] = -1;
            drag_mode[ix] = 0;
            drag_time[ix] = 0;
            drag_key_area_max[ix] = 0;
            drag_wait[ix] = 5;
            drag_sub_dist_x[ix] = drag_sub_dist_y[ix] = 0;
        }
    }
}

public void drag_ctrl_wait_set(int drag_id, int wait)
{
    drag_wait[drag_id] = wait;
}

/// <summary>
/// Acts only when the slot already has a start position. It picks the first touch that began this
/// frame (current position set, last position -1). If the slot is bound to a pointer, only that
/// pointer is taken. An unbound slot needs a touch strictly inside its area.
/// </summary>
public void drag_ctrl_start_pos_set(int drag_id, int ofx, int ofy)
{
    int ix;
    int x, y, wh, ht;

    if( drag_start_x[drag_id] != -1 )
    {
        x = drag_area_x[drag_id];
        y = drag_area_y[drag_id];
        wh = drag_area_wh[drag_id];
        ht = drag_area_ht[drag_id];
        for( ix=0; ix < 3; ix++ )
        {
            if( touch_pos_x[ix] != -1 && last_touch_pos_x[ix] == -1 && 
                (drag_idx[drag_id] == -1 || drag_idx[drag_id] == ix) &&
                (drag_idx[drag_id] != -1 || (touch_pos_x[ix] > x && touch_pos_x[ix] < x+wh && touch_pos_y[ix] > y && touch_pos_y[ix] < y+ht)) )
            {
                break;
            }
        }
        if( ix < 3 )
        {
            drag_start_x[drag_id] = touch_pos_x[ix]+ofx;
            drag_start_y[drag_id] = touch_pos_y[ix]+ofy;
            drag_sub_dist_x[drag_id] = drag_sub_dist_y[drag_id] = 0;
            // An offset that moves the start at least 5 units from the touch switches the slot to
            // mode 1 and stores the offset sizes. For example, ofx -6 stores an x distance of 6.
            if( ofx != 0 || ofy != 0 )
            {
                if( get_distance(drag_start_x[drag_id],drag_start_y[drag_id],touch_pos_x[ix],touch_pos_y[ix]) >= 5 )
                {
                    drag_mode[drag_id] = 1;
                    drag_sub_dist_x[drag_id] = ofx;
                    if( drag_sub_dist_x[drag_id] < 0 )
                    {
                        drag_sub_dist_x[drag_id] *= -1;
                    }
                    drag_sub_dist_y[drag_id] = ofy;
                    if( drag_sub_dist_y[drag_id] < 0 )
                    {
                        drag_sub_dist_y[drag_id] *= -1;
                    }
                }
            }
        }
    }
}

/// <summary>
/// Registers a drag slot that uses the same rectangle for its primary and secondary areas.
/// </summary>
public void drag_area_set(int drag_id, int x, int y, int wh, int ht, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy) // drag_機能 ドラッグ位置反応系割り当て
{
    drag_area_set_sub(drag_id,x,y,wh,ht,x,y,wh,ht,key_area_ofx,key_area_ofy,key_area_max,key_area_xlen,key_area_width,key_area_height,key_area_addx,key_area_addy);
}

/// <summary>
/// Sets the slot and cancels any pending reset mark. Both area origins are shifted by the screen
/// offsets, while the sizes and key-area layout values are stored unchanged.
/// </summary>
public void drag_area_set_sub(int drag_id, int x, int y, int wh, int ht, int x2, int y2, int wh2, int ht2, int key_area_ofx, int key_area_ofy, int key_area_max, int key_area_xlen, int key_area_width, int key_area_height, int key_area_addx, int key_area_addy) // drag_機能 ドラッグ位置反応系割り当て 2
{
    drag_set_flg[drag_id] = 1;
    drag_reset_flg[drag_id] = 0;
    drag_area_x[drag_id] = x+screen_ofx;
    drag_area_y[drag_id] = y+screen_ofy;
    drag_area_wh[drag_id] = wh;
    drag_area_ht[drag_id] = ht;
    drag_area_x2[drag_id] = x2+screen_ofx;
    drag_area_y2[drag_id] = y2+screen_ofy;
    drag_area_wh2[drag_id] = wh2;
    drag_area_ht2[drag_id] = ht2;
    drag_key_area_max[drag_id] = key_area_max;
    drag_key_area_xlen[drag_id] = key_area_xlen;
    drag_key_area_addx[drag_id] = key_area_addx;
    drag_key_area_addy[drag_id] = key_area_addy;
    drag_key_area_width[drag_id] = key_area_width;
    drag_key_area_height[drag_id] = key_area_height;
    drag_key_area_ofx[drag_id] = key_area_ofx;
    drag_key_area_ofy[drag_id] = key_area_ofy;
}

#endregion // DRAG

}
