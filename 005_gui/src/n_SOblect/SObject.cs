/*
 * Abstract base for objects in a 2D simulation scene. It tracks each object's position, size, two
 * rotations, depth and collisions. The myX/myY and Angle setters apply the new value, then test it
 * against dark pixels of the shared background bitmap (HitBack) and against other copied sprites
 * (HitSprite). On a hit they restore the old value and set Event bits; otherwise they update the
 * cached rotated corners and bounding box. The MidX/MidY/SX/SY setters take the SimPanel.isDrawing
 * monitor when SimPanel.Drawing is false; otherwise they park the value for NeedRefresh to apply
 * later. Objects sit in a doubly linked list between SimPanel.O_Start and O_End, kept in ascending
 * Z order by RefreshZ.
 */
using System;
using System.Drawing;
using System.Threading;

namespace n_SOblect
{
    /// <summary>
    /// Subclasses supply per-step simulation, drawing and mouse handling. This base owns geometry,
    /// depth ordering and collision, which all work on world coordinates and are mapped to the
    /// screen through the camera fields of SimPanel.
    /// </summary>
    public abstract class SObject
    {
        public const int Addr_Systid = 11;//系统EventID   
        public const int Addr_Event = 14;//跳转地址      
        public const int Addr_EventIndex = 15;//跳转地址

        public int Index = 0;
        public n_HardModule.HardModule Owner = null;
        /// <summary>
        /// Neighbours in the depth-ordered scene list; HitSprite walks it and RefreshZ relinks it.
        /// </summary>
        public SObject O_Pre = null;
        public SObject O_Next = null;

        public abstract void ResetSimVar();//重设模拟变量，用于回归模拟初始状态。
        public abstract void RunStep(Bitmap Back, float DotNumber, float ix, float iy);
        public abstract void Draw(Graphics g);
        public abstract bool LeftMouseDown(float eX, float eY);
        public abstract void LeftMouseUp(float eX, float eY);
        public abstract bool LeftMouseMove(float eX, float eY, bool MoveAll);

        /// <summary>
        /// Width of the rotate-handle strip tested by MouseIsInside.
        /// </summary>
        protected const float RolWidth = 20;
        /// <summary>
        /// Zeroed by the myX setter whenever an X move is blocked by a collision.
        /// </summary>
        public float ForceX = 0;//X方向上物体运动的力量参数
        public float ForceY = 0;//Y方向上物体运动的力量参数

        public float v_Z = 0;//物体的深度，决定了显示优先级和对触摸屏的感应优先级
        /// <summary>
        /// Setting Z also moves this node within the scene list so the list stays sorted by depth.
        /// An exception while relinking is appended to SimPanel.DebugMes instead of being thrown,
        /// and the new value is kept either way.
        /// </summary>
        public float Z
        {
            get { return v_Z; }
            set
            {
                v_Z = value;
                try
                {
                    RefreshZ();
                }
                catch (System.Exception e)
                {
                    n_SimPanel.SimPanel.DebugMes += e.ToString();
                }
            }
        }
        /// <summary>
        /// Bit flags that the setters only OR in: 1 background hit, 2/4 Y blocked by background
        /// while decreasing/increasing, 8/16 the same for X, 32 sprite contact (also set on the
        /// other sprite), 64/128 Y blocked by a sprite, 256/512 X blocked by a sprite. Only Reset
        /// and the constructor clear them.
        /// </summary>
        public int Event = 0;//发生事件的内容
        float v_imgAngle = 0f;//图像的角度
        public float imgAngle
        {
            get { return v_imgAngle; }
            // The image rotation moves every corner, so the cached corner box is rebuilt.
            set { v_imgAngle = value; RefreshLoc(); }//2017/12/28增加旋转时更新位置。
        }

        public bool test = false;
        /// <summary>
        /// Compared with the other object's Owner.Index in HitSprite so that this pair is skipped;
        /// -1 excludes nothing as long as no owner has that index.
        /// </summary>
        protected int NotHitIndex = -1;//本物体不参与检测碰撞的物体
        public bool IgnXY = false;//该物体不为与其他物体碰撞而去改变XY
        bool ttXNeedRefresh = false;//需要更新X
        /// <summary>
        /// Pending X centre, stored while a draw is running and applied by NeedRefresh.
        /// </summary>
        float ttmyX = 0f;//用于在外部更新X坐标值
        protected float AX1, AY1, AX2, AY2, AX3, AY3, AX4, AY4;//物体的理想外框坐标
        /// <summary>
        /// Corners of the SX/SY/Width/Height rectangle, rotated by imgAngle about the image centre
        /// and then by Angle about MidX/MidY. RefreshLoc computes them and RefreshX/RefreshY shift
        /// them.
        /// </summary>
        protected float BX1, BY1, BX2, BY2, BX3, BY3, BX4, BY4;//物体的实际外框坐标
        /// <summary>
        /// Axis-aligned box around the B corners, used for quick rejection in the sprite hit tests
        /// and for GetRefreshRect.
        /// </summary>
        public float rX, rY, rWidth, rHeight;//外接矩形
        /// <summary>
        /// Set to 0 before each sprite pair test and to 1 once the bounding boxes overlap.
        /// </summary>
        protected int HitType = 0;

        /// <summary>
        /// The new value is stored first so HitBack and HitSprite see the moved object. Example:
        /// moving from 50 to 55 into a dark background pixel leaves v_myX at 50, ForceX at 0 and
        /// ORs 1|16 into Event.
        /// </summary>
        public float myX//物体的前后坐标，表示的是中心坐标
        {
            get { return v_myX; }
            set
            {
                float np = v_myX;
                v_myX = value;
                // Collision is bypassed entirely; the cached box is still shifted by the move
                // distance.
                if (IgnoreHit || IgnXY)
                {
                    XExistHit = false;
                    // Only a translation happened, so shifting by the delta is enough and the
                    // rotated corners need no recomputation.
                    RefreshX(v_myX - np);
                    return;
                }

                SObject tt = null;

                // The background is tested first; when it blocks the move, no sprite search is
                // done and no sprite bits are set.
                if (HitBack())
                {
                    Event |= 1;

                    if (value < np) Event |= 8;
                    else Event |= 16;
                    // The box was never shifted for the rejected move, so restoring the old centre
                    // keeps it consistent.
                    v_myX = np;
                    ForceX = 0;
                    XExistHit = true;
                }
                else if ((tt = HitSprite()) != null)
                {
                    Event |= 32;
                    // The other sprite gets the contact bit and flag too, so both sides can react
                    // to the same collision.
                    tt.Event |= 32;
                    tt.test = true;
                    test = true;
                    if (value < np) Event |= 256;
                    else Event |= 512;
                    v_myX = np;
                    ForceX = 0;
                    XExistHit = true;
                }
                else
                {
                    XExistHit = false;
                    RefreshX(v_myX - np);
                }
            }
        }
        protected float v_myX = 0f;//物体的前后坐标，表示的是中心坐标
        /// <summary>
        /// Setting MidX outside a draw takes the monitor on SimPanel.isDrawing and then goes
        /// through the colliding myX setter. While SimPanel.Drawing is true, it only records the
        /// value; NeedRefresh applies it later.
        /// </summary>
        public float MidX
        {//表示的是中心坐标
            get { return myX; }
            set
            {
                if (n_SimPanel.SimPanel.Drawing == false)
                {
                    bool __gLockWasTaken = false;
                    Object __gLockObj = null;
                    try
                    {
                        __gLockObj = n_SimPanel.SimPanel.isDrawing;
                        System.Threading.Monitor.Enter(__gLockObj, ref __gLockWasTaken);
                        myX = value;
                    }
                    finally
                    {
                        if (__gLockWasTaken) System.Threading.Monitor.Exit(__gLockObj);
                    }
                    // A direct set overrides any value that was still waiting from an earlier
                    // deferred set.
                    ttXNeedRefresh = false;
                }
                else
                {
                    ttmyX = value;
                    ttXNeedRefresh = true;
                }

            }
        }
        /// <summary>
        /// Left edge of the drawn image: centre minus half the width, plus RolX. The setter inverts
        /// this; for example, Width 100, RolX 0 and SX = 10 give myX = 60.
        /// </summary>
        public float SX
        {//表示的是显示坐标
            get { return myX - Width / 2 + RolX; }
            set
            {
                if (n_SimPanel.SimPanel.Drawing == false)
                {
                    bool __gLockWasTaken = false;
                    Object __gLockObj = null;
                    try
                    {
                        __gLockObj = n_SimPanel.SimPanel.isDrawing;
                        System.Threading.Monitor.Enter(__gLockObj, ref __gLockWasTaken);
                        myX = value + Width / 2 - RolX;
                    }
                    finally
                    {
                        if (__gLockWasTaken) System.Threading.Monitor.Exit(__gLockObj);
                    }
                    ttXNeedRefresh = false;
                }
                else
                {
                    ttmyX = value + Width / 2 - RolX;
                    ttXNeedRefresh = true;
                }
            }
        }
        /// <summary>
        /// Offset between the physical centre MidX and the image centre (SX + Width/2 equals myX +
        /// RolX), so image rotation and body rotation can use different pivots.
        /// </summary>
        public float RolX
        {
            get { return v_RolX; }
            set { v_RolX = value; RefreshLoc(); }
        }
        float v_RolX = 0;
        public float RolY
        {
            get { return v_RolY; }
            set { v_RolY = value; RefreshLoc(); }
        }
        float v_RolY = 0;

        bool ttYNeedRefresh = false;//需要更新Y
        float ttmyY = 0f;//用于在外部更新Y坐标值

        /// <summary>
        /// Same flow as myX, using the Y direction bits 2/4 for the background and 64/128 for
        /// sprites, and zeroing ForceY.
        /// </summary>
        public float myY//物体的左右坐标，表示的是中心坐标
        {
            get { return v_myY; }
            set
            {
                float np = v_myY;
                v_myY = value;
                if (IgnoreHit || IgnXY)
                {
                    YExistHit = false;
                    RefreshY(v_myY - np);
                    return;
                }

                SObject tt = null;

                if (HitBack())
                {
                    Event |= 1;
                    if (value < np) Event |= 2;
                    else Event |= 4;
                    v_myY = np;
                    ForceY = 0;
                    YExistHit = true;
                }
                else if ((tt = HitSprite()) != null)
                {
                    Event |= 32;
                    tt.Event |= 32;
                    tt.test = true;
                    test = true;
                    if (value < np) Event |= 64;
                    else Event |= 128;
                    v_myY = np;
                    ForceY = 0;
                    YExistHit = true;
                }
                else
                {
                    YExistHit = false;
                    RefreshY(v_myY - np);
                }
            }
        }
        protected float v_myY = 0f;//物体的左右坐标，表示的是中心坐标
        /// <summary>
        /// Same locking and deferral as MidX, applied to the Y centre.
        /// </summary>
        public float MidY
        {
            get { return myY; }
            set
            {
                if (n_SimPanel.SimPanel.Drawing == false)
                {
                    bool __gLockWasTaken = false;
                    Object __gLockObj = null;
                    try
                    {
                        __gLockObj = n_SimPanel.SimPanel.isDrawing;
                        System.Threading.Monitor.Enter(__gLockObj, ref __gLockWasTaken);
                        myY = value;
                    }
                    finally
                    {
                        if (__gLockWasTaken) System.Threading.Monitor.Exit(__gLockObj);
                    }
                    ttYNeedRefresh = false;
                }
                else
                {
                    ttmyY = value;
                    ttYNeedRefresh = true;
                }
            }
        }
        /// <summary>
        /// Top edge of the image. Example for the setter: Height 40, RolY 5 and SY = 0 give myY = 0
        /// + 20 - 5 = 15.
        /// </summary>
        public float SY
        {
            get { return myY - Height / 2 + RolY; }
            set
            {
                if (n_SimPanel.SimPanel.Drawing == false)
                {
                    bool __gLockWasTaken = false;
                    Object __gLockObj = null;
                    try
                    {
                        __gLockObj = n_SimPanel.SimPanel.isDrawing;
                        System.Threading.Monitor.Enter(__gLockObj, ref __gLockWasTaken);
                        myY = value + Height / 2 - RolY;
                    }
                    finally
                    {
                        if (__gLockWasTaken) System.Threading.Monitor.Exit(__gLockObj);
                    }
                    ttYNeedRefresh = false;
                }
                else
                {
                    ttmyY = value + Height / 2 - RolY;
                    ttYNeedRefresh = true;
                }
            }
        }

        public bool EnableHit = false;//允许物体触碰检测
        protected bool XExistHit = false;
        protected bool YExistHit = false;

        bool ttANeedRefresh = false;//需要更新Angle
        /// <summary>
        /// Pending angle; NeedRefresh copies it straight into v_angle without a collision test.
        /// </summary>
        float ttv_angle = 0f;
        /// <summary>
        /// A blocked rotation restores the old angle and sets only bit 1 or 32, with no direction
        /// bits or force change. An accepted one rebuilds all corners, because a rotation moves
        /// them all.
        /// </summary>
        public float Angle//物体的角度
        {
            get { return v_angle; }
            set
            {
                float np = v_angle;
                v_angle = value;
                SObject tt = null;
                if (HitBack())
                {
                    Event |= 1;
                    v_angle = np;
                }
                else if ((tt = HitSprite()) != null)
                {
                    Event |= 32;
                    tt.Event |= 32;
                    tt.test = true;
                    test = true;
                    v_angle = np;
                }
                else
                {
                    RefreshLoc();
                }
            }
        }
        float v_angle = 0f;//物体的角度

        public float Width
        {
            get { return v_Width; }
            // The centre stays fixed while SX shifts with the width, and the corner box is
            // rebuilt.
            set { v_Width = value; RefreshLoc(); }
        }
        float v_Width = 100;//点阵图宽度
        public float Height
        {
            get { return v_Height; }
            set { v_Height = value; RefreshLoc(); }
        }
        public float v_Height = 100;//点阵图高度

        public float Last_mX = 0;//上次触摸屏X坐标
        public float Last_mY = 0;//上次触摸屏Y坐标
        protected bool isMouseOn = false;//触摸是否在物体内部
        public bool isMousePress = false;//触摸按键是否按下
        protected bool isRolOn = false;//触摸是否在旋转按钮内部
        protected bool isRolPress = false;//触摸旋转按钮是否按下
        protected bool isRolMoveOn = false;//触摸是否在移动按钮内部
        protected bool isRolMovePress = false;//触摸移动按钮是否按下
        protected bool isImgRolOn = false;//触摸是否在图像旋转按钮内部
        protected bool isImgRolPress = false;//触摸图像旋转按钮是否按下
        protected bool MouseNear = false;//触摸点是否附近
        public bool Selected = false;//物体是否被选中
        /// <summary>
        /// Stays null until SOblectInit has been called.
        /// </summary>
        protected static Pen SelectPen;
        public bool NotDraw = false;//在绘图部件不显示此层素材
        public bool IgnoreHit = false;//不参于碰撞检测

        public bool isXunJi = false;//是寻迹物体
        public bool isMotor = false;//是电机物体

        public bool SwapPin = false;//2016/4/8新增交换同子中的引脚。用在电机的对象。2016/8/28增加用在马达对象

        public bool isHit = false;//是否被传感器碰到
        public bool ByCopy = false;//是否被复制出来的
        public int StartPower = 5;//清除预设的力度，2017/6/27，开局力度。2017/9/15
        public int SpeedDown = 50;//清除预设的削速度，2017/6/27,速度递减。2017/9/15
        public int Inertia = 50;//清除预设的惯性，2017/6/27,使用力度递减。2017/9/15

        public bool Visible = true;//是否处于显示状态
        public bool EnableRolXY = false;//允许物体进行左右上下拖动
        public bool EnableSize = false;//允许物体进行大小变化
        public bool EnableImgAngle = false;//允许物体进行图像角度变化
        public bool EnableAngle = false;//允许物体进行角度变化

        public void HideMS()
        {
            EnableRolXY = false;
            EnableSize = false;
            EnableImgAngle = false;
            EnableAngle = false;
        }

        /// <summary>
        /// Set by RefreshX/RefreshY whenever a move is accepted.
        /// </summary>
        public bool NeedRedraw = true;//需要更新显示，更新显示是一个昂贵的操作

        /// <summary>
        /// Last screen rectangle returned by GetRefreshRect.
        /// </summary>
        public RectangleF rrr;

        public static void SOblectInit()
        {
            SelectPen = new Pen(System.Drawing.Color.OrangeRed, 3);
        }

        /// <summary>
        /// ByCopy and EnableHit are false while these setters run, so HitBack and HitSprite return
        /// at once and no collision is tested. With the default 100x100 size, SX = 0 and SY = 0 put
        /// the centre at (50, 50). Z is not assigned, so the object is not placed in the scene list
        /// here.
        /// </summary>
        public SObject(n_HardModule.HardModule o, int idx)
        {
            Owner = o;
            if (Owner != null)
            {
                // Links the owner back to this object.
                Owner.TargetSObject = this;
            }
            Index = idx;
            O_Pre = null;
            O_Next = null;

            ForceX = 0;
            ForceY = 0;
            RolX = 0;
            RolY = 0;
            HitType = 0;
            IgnXY = false;
            ByCopy = false;
            IgnoreHit = false;
            SX = 0;
            SY = 0;
            Width = 100;
            Height = 100;
            EnableHit = false;
            Event = 0;
            Visible = true;
            Angle = 0f;
            imgAngle = 0f;
            isHit = false;
            test = false;
            ttXNeedRefresh = false;
            ttYNeedRefresh = false;
            ttANeedRefresh = false;
            isMousePress = false;
            isMouseOn = false;
            isRolOn = false;
            MouseNear = false;
            isImgRolPress = false;
            isImgRolOn = false;
            Selected = false;
            SwapPin = false;
            StartPower = 5;
            SpeedDown = 50;
            Inertia = 50;
            HideMS();
        }

        /// <summary>
        /// Clears pending events and sets IgnXY, so later position changes move freely without
        /// collision tests.
        /// </summary>
        public void Reset()
        {
            Event = 0;
            IgnXY = true;
        }

        /// <summary>
        /// Walks the list from the node after O_Start up to O_End and returns the first colliding
        /// sprite, or null. It skips nodes with the same Owner, nodes that ignore hits or are not
        /// copies, non-Sprite nodes, this object, and pairs excluded by NotHitIndex in either
        /// direction. Nothing is checked when this object has no Owner, hits are disabled or it is
        /// not a copy.
        /// </summary>
        public SObject HitSprite()
        {
            if (EnableHit == false) return null;
            if (ByCopy == false) return null;
            if (n_SimPanel.SimPanel.O_Start == null) return null;
            SObject tt = n_SimPanel.SimPanel.O_Start.O_Next;
            while (tt != n_SimPanel.SimPanel.O_End && tt != null && Owner != null)
            {
                if (tt.Owner == Owner || tt.IgnoreHit)
                {
                    tt = tt.O_Next;
                    continue;
                }
                if (tt.ByCopy == false)
                {
                    tt = tt.O_Next;
                    continue;
                }
                if (tt is n_Sprite.Sprite && tt != this && tt.NotHitIndex != Owner.Index && NotHitIndex != tt.Owner.Index)
                {
                    // Only objects whose depths differ by at most 1 can collide.
                    if (Math.Abs(tt.Z - this.Z) > 1)
                    {
                        tt = tt.O_Next;
                        continue;
                    }
                    HitType = 0;

                    // Both directions are needed: a small sprite lying wholly inside a large one
                    // has its corners inside the large one, but not the other way round.
                    if (HitSprite1(this, tt)) return tt;
                    if (HitSprite1(tt, this)) return tt;

                    tt = tt.O_Next;
                    continue;
                }
                tt = tt.O_Next;
            }
            return null;
        }

        /// <summary>
        /// Reports a hit when any of o's four rectangle corners lands inside t's rectangle. It
        /// first requires one corner of o's bounding box to lie in t's box. Each corner is then
        /// carried into world space through o's rotations and back into t's unrotated frame by
        /// RolTrans, where t is just SX, SY, Width, Height.
        /// </summary>
        bool HitSprite1(SObject o, SObject t)
        {
            RectangleF r = new RectangleF(t.rX, t.rY, t.rWidth, t.rHeight);
            if (!r.Contains(o.rX, o.rY) && !r.Contains(o.rX + o.rWidth, o.rY) && !r.Contains(o.rX, o.rY + o.rHeight) && !r.Contains(o.rX + o.rWidth, o.rY + o.rHeight))
            {
                return false;
            }
            HitType = 1;
            float x, y;
            RectangleF rx = new RectangleF(t.SX, t.SY, t.Width, t.Height);
            RolTrans(o, t, o.SX, o.SY, out x, out y);
            if (rx.Contains(x, y)) return true;
            RolTrans(o, t, o.SX + o.Width, o.SY, out x, out y);
            if (rx.Contains(x, y)) return true;
            RolTrans(o, t, o.SX, o.SY + o.Height, out x, out y);
            if (rx.Contains(x, y)) return true;
            RolTrans(o, t, o.SX + o.Width, o.SY + o.Height, out x, out y);
            if (rx.Contains(x, y)) return true;
            return false;
        }

        /// <summary>
        /// Like HitSprite1, but it starts from o's cached world corners (BX/BY), so only t's
        /// inverse rotations are applied.
        /// </summary>
        bool HitSprite0(SObject o, SObject t)
        {
            RectangleF r = new RectangleF(t.rX, t.rY, t.rWidth, t.rHeight);
            if (!r.Contains(o.rX, o.rY) && !r.Contains(o.rX + o.rWidth, o.rY) && !r.Contains(o.rX, o.rY + o.rHeight) && !r.Contains(o.rX + o.rWidth, o.rY + o.rHeight))
            {
                return false;
            }
            HitType = 1;
            float x, y;
            RectangleF rx = new RectangleF(t.SX, t.SY, t.Width, t.Height);
            RolTrans1(t, o.BX1, o.BY1, out x, out y);
            if (rx.Contains(x, y)) return true;
            RolTrans1(t, o.BX2, o.BY2, out x, out y);
            if (rx.Contains(x, y)) return true;
            RolTrans1(t, o.BX3, o.BY3, out x, out y);
            if (rx.Contains(x, y)) return true;
            RolTrans1(t, o.BX4, o.BY4, out x, out y);
            if (rx.Contains(x, y)) return true;
            return false;
        }

        /// <summary>
        /// Samples eight points of the unrotated rectangle: the four edge midpoints first, then the
        /// four corners. It stops at the first dark background pixel.
        /// </summary>
        public bool HitBack()
        {
            if (EnableHit == false) return false;
            if (ByCopy == false) return false;
            if (HitBackBit(SX + Width / 2, SY)) return true;
            if (HitBackBit(SX + Width / 2, SY + Height)) return true;
            if (HitBackBit(SX, SY + Height / 2)) return true;
            if (HitBackBit(SX + Width, SY + Height / 2)) return true;
            if (HitBackBit(SX, SY)) return true;
            if (HitBackBit(SX, SY + Height)) return true;
            if (HitBackBit(SX + Width, SY)) return true;
            if (HitBackBit(SX + Width, SY + Height)) return true;
            return false;
        }

        /// <summary>
        /// Rotates the point about the image centre by imgAngle and then about MidX/MidY by Angle
        /// via RA.GetRolXY. It then maps world to bitmap cells by subtracting ImgX/ImgY and
        /// dividing by MapDotNumber, adding half a cell first. Example: MapDotNumber 4, ImgX 0,
        /// world x 9 gives (9 + 2) / 4 = 2.75, so cell 2.
        /// </summary>
        bool HitBackBit(float nx, float ny)
        {
            float outx = 0, outy = 0;
            n_RA.RA.GetRolXY(out outx, out outy, nx - (SX + Width / 2), ny - (SY + Height / 2), imgAngle);
            outx += SX + Width / 2;
            outy += SY + Height / 2;
            n_RA.RA.GetRolXY(out outx, out outy, outx - MidX, outy - MidY, Angle);
            outx += MidX;
            outy += MidY;
            // checked makes a coordinate beyond the int range throw OverflowException instead of
            // wrapping.
            int x = checked((int)((outx - n_SimPanel.SimPanel.ImgX + n_SimPanel.SimPanel.MapDotNumber / 2) / n_SimPanel.SimPanel.MapDotNumber));
            int y = checked((int)((outy - n_SimPanel.SimPanel.ImgY + n_SimPanel.SimPanel.MapDotNumber / 2) / n_SimPanel.SimPanel.MapDotNumber));

            System.Drawing.Color c;
            bool __gLockWasTaken = false;
            System.Drawing.Bitmap __gLockObj = null;
            try
            {
                __gLockObj = n_SimPanel.SimPanel.Back;
                // Locks the shared background bitmap while reading pixels, so no other holder of
                // that lock can use it at the same time.
                System.Threading.Monitor.Enter(__gLockObj, ref __gLockWasTaken);
                // Points outside the bitmap, including column 0 and row 0, count as no hit.
                if (x > 0 && x < n_SimPanel.SimPanel.Back.Width && y > 0 && y < n_SimPanel.SimPanel.Back.Height)
                {
                    c = n_SimPanel.SimPanel.Back.GetPixel(x, y);
                    // A pixel blocks when it is not fully transparent and its mean RGB is below
                    // 200; for example, (90, 90, 90) blocks and (250, 250, 250) does not.
                    if (c.A != 0 && checked(c.R + c.G + c.B) / 3 < 200)
                    {
                        isHit = true;
                        return true;
                    }
                    c = n_SimPanel.SimPanel.Back.GetPixel(x, y);
                }
                isHit = false;
                return false;
            }
            finally { if (__gLockWasTaken) System.Threading.Monitor.Exit(__gLockObj); }
            
        }

        /// <summary>
        /// One insertion-sort step that keeps the list ascending by Z. It leaves the sentinels
        /// alone and does nothing while the node or the list ends are not yet linked. Example: with
        /// Z values 1, 3, 5 and the 5 changed to 2, the node is unlinked, walks back past 3 and is
        /// reinserted after 1, giving 1, 2, 3.
        /// </summary>
        public void RefreshZ()
        {
            if (this == n_SimPanel.SimPanel.O_Start || this == n_SimPanel.SimPanel.O_End)
            {//头尾节点直接退出
                return;
            }

            if (this.O_Pre == null || this.O_Next == null || n_SimPanel.SimPanel.O_Start == null || n_SimPanel.SimPanel.O_End == null)
            {//初始化时退出
                return;
            }

            SObject pp = O_Pre;
            SObject nn = O_Next;
            //1、脱离链表
            pp.O_Next = nn;
            nn.O_Pre = pp;

            SObject tt, tm;
            // The predecessor is deeper, so the node moves towards the head until it finds a node
            // whose Z is not greater than its own, or O_Start.
            if (pp != n_SimPanel.SimPanel.O_Start && pp.Z > this.Z)
            {//从当前位置往前插入
                tt = pp;
                while (tt != n_SimPanel.SimPanel.O_Start && tt.Z > this.Z)
                {
                    tt = tt.O_Pre;
                }

                tm = tt.O_Next;
                tt.O_Next = this;
                O_Pre = tt;
                tm.O_Pre = this;
                O_Next = tm;
            }
            else
            {//从当前位置往后插入
                // Otherwise it walks forward past nodes with smaller Z and is inserted before the
                // first node whose Z is equal or greater, or before O_End.
                int count = 0;
                tt = nn;
                while (tt != n_SimPanel.SimPanel.O_End && tt.Z < this.Z)
                {
                    tt = tt.O_Next;
                    count++;
                }

                tm = tt.O_Pre;
                tt.O_Pre = this;
                O_Next = tt;
                tm.O_Next = this;
                O_Pre = tm;
            }
        }


        /// <summary>
        /// Applies values that were deferred during a draw, using the myX/myY setters so collisions
        /// still apply. It also turns EnableHit on every time it is called. It returns true only
        /// when something was pending, after clearing all pending flags.
        /// </summary>
        public bool NeedRefresh()
        {
            if (ttXNeedRefresh)
            {
                myX = ttmyX;
            }
            if (ttYNeedRefresh)
            {
                myY = ttmyY;
            }

            if (ttANeedRefresh)
            {
                v_angle = ttv_angle;
            }

            if (this.EnableHit == false)
            {
                EnableHit = true;
            }

            if (ttXNeedRefresh || ttYNeedRefresh || ttANeedRefresh)
            {
                ttXNeedRefresh = false;
                ttYNeedRefresh = false;
                ttANeedRefresh = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The rotate handle is a RolWidth-wide strip ending R = (Width + Height)/4 to the right of
        /// the centre, within 10 units vertically. Example: 100x60 gives R = 40, so x runs from
        /// MidX + 20 to MidX + 40. The flag is raised only when EnableAngle is set.
        /// </summary>
        protected void MouseIsInside(float mX, float mY)
        {
            isRolOn = false;
            float R = (Width + Height) / 4;
            if (mX <= MidX + R && mX >= MidX + R - RolWidth
                && mY >= MidY - 10 && mY <= MidY + 10)
            {
                isRolOn = EnableAngle;
            }
        }

        /// <summary>
        /// Hit areas: isMouseOn for the image rectangle and MouseNear for an enlarged area with a
        /// 20-unit margin. The move handle is a square of half-side d = min(Width, Height)/8 at the
        /// image centre. The image-rotate handle at the top centre is d wide and d tall. Example:
        /// 100x80 gives d = 10, a move square of ±10 and an image handle of ±5 horizontally from SY
        /// to SY + 10.
        /// </summary>
        protected void MouseIsInsideRol(float mX, float mY)
        {
            isMouseOn = false;
            if (mX >= SX && mX <= SX + Width && mY >= SY && mY <= SY + Height)
            {
                isMouseOn = true;
            }

            int XX = 20;
            MouseNear = false;
            if (mX >= SX - XX && mX <= SX + Width + XX && mY >= SY - Height - XX && mY <= SY + Height + XX)
            {
                MouseNear = true;
            }

            float d = Width;
            if (d > Height)
            {
                d = Height;
            }
            d = d / 8;
            isRolMoveOn = false;
            if (mX <= SX + Width / 2 + d && mX >= SX + Width / 2 - d
                && mY <= SY + Height / 2 + d && mY >= SY + Height / 2 - d)
            {
                isRolMoveOn = EnableRolXY;
            }

            float w = d / 2;
            isImgRolOn = false;
            if (mX <= SX + Width / 2 + w && mX >= SX + Width / 2 - w
                && mY >= SY && mY <= SY + w * 2)
            {
                isImgRolOn = EnableImgAngle;
            }

        }

        /// <summary>
        /// Maps a screen point to world space. The offset from the camera centre is scaled by
        /// GetZTrans, then rotated by +Angle about MidX/MidY, which undoes the -Angle rotation in
        /// GetScreenTrans.
        /// </summary>
        protected void GetWorldTrans(float mX, float mY, out float outx, out float outy)
        {
            float tx = mX - n_SimPanel.SimPanel.CamMidX;
            float ty = mY - n_SimPanel.SimPanel.CamMidY;

            mX = n_SimPanel.SimPanel.CamMidX + tx * GetZTrans();
            mY = n_SimPanel.SimPanel.CamMidY + ty * GetZTrans();

            double XX = mX - MidX;
            double YY = mY - MidY;

            double cos = Math.Cos(Angle * Math.PI / 180);
            double sin = Math.Sin(Angle * Math.PI / 180);
            double X1 = (XX) * cos - (YY) * sin;
            double Y1 = (XX) * sin + (YY) * cos;
            mX = MidX + (float)X1;
            mY = MidY + (float)Y1;

            outx = mX;
            outy = mY;
        }

        /// <summary>
        /// Same depth scaling as GetWorldTrans, but without undoing the object's rotation.
        /// </summary>
        protected void GetWorldTransEage(float mX, float mY, out float outx, out float outy)
        {
            float tx = mX - n_SimPanel.SimPanel.CamMidX;
            float ty = mY - n_SimPanel.SimPanel.CamMidY;
            mX = n_SimPanel.SimPanel.CamMidX + tx * GetZTrans();
            mY = n_SimPanel.SimPanel.CamMidY + ty * GetZTrans();

            outx = mX;
            outy = mY;
        }

        /// <summary>
        /// Rotates about the image centre; f chooses +imgAngle (true) or -imgAngle (false).
        /// </summary>
        protected void ImgTrans(float mX, float mY, out float outx, out float outy, bool f)
        {
            double XX = mX - (SX + Width / 2);
            double YY = mY - (SY + Height / 2);
            double cos, sin;
            if (f)
            {
                cos = Math.Cos(imgAngle * Math.PI / 180);//重要：这两个交换是搜索这个旋转角度到底写哪个的结果。
                sin = Math.Sin(imgAngle * Math.PI / 180);
            }
            else
            {
                cos = Math.Cos(-imgAngle * Math.PI / 180);
                sin = Math.Sin(-imgAngle * Math.PI / 180);
            }
            double X1 = (XX) * cos - (YY) * sin;
            double Y1 = (XX) * sin + (YY) * cos;
            mX = SX + Width / 2 + (float)X1;
            mY = SY + Height / 2 + (float)Y1;
            outx = mX;
            outy = mY;
        }

        /// <summary>
        /// Pure translation of the cached box; valid only because neither size nor angles changed.
        /// </summary>
        void RefreshX(float of)
        {
            NeedRedraw = true;
            rX += of;
            BX1 += of;
            BX2 += of;
            BX3 += of;
            BX4 += of;
        }

        void RefreshY(float of)
        {
            NeedRedraw = true;
            rY += of;
            BY1 += of;
            BY2 += of;
            BY3 += of;
            BY4 += of;
        }

        /// <summary>
        /// Rebuilds all four world corners from scratch, then takes their minimum and maximum to
        /// get the axis-aligned bounding box.
        /// </summary>
        void RefreshLoc()
        {
            LocTrans(SX, SY, out BX1, out BY1);
            LocTrans(SX + Width, SY, out BX2, out BY2);
            LocTrans(SX, SY + Height, out BX3, out BY3);
            LocTrans(SX + Width, SY + Height, out BX4, out BY4);

            float w = BX1;
            rX = BX1;
            if (rX > BX2) rX = BX2;
            if (w < BX2) w = BX2;
            if (rX > BX3) rX = BX3;
            if (w < BX3) w = BX3;
            if (rX > BX4) rX = BX4;
            if (w < BX4) w = BX4;

            float h = BY1;
            rY = BY1;
            if (rY > BY2) rY = BY2;
            if (h < BY2) h = BY2;
            if (rY > BY3) rY = BY3;
            if (h < BY3) h = BY3;
            if (rY > BY4) rY = BY4;
            if (h < BY4) h = BY4;

            rWidth = w - rX;
            rHeight = h - rY;
        }

        /// <summary>
        /// Local to world: image rotation first, then body rotation, both with negated angles (f
        /// false).
        /// </summary>
        void LocTrans(float mX, float mY, out float outx, out float outy)
        {
            IRolTrans(this, mX, mY, out outx, out outy, false);
            ARolTrans(this, outx, outy, out outx, out outy, false);
        }

        /// <summary>
        /// Carries a point from o's local frame into t's local frame: o's rotations forward, then
        /// t's rotations undone in reverse order with the opposite sign.
        /// </summary>
        void RolTrans(SObject o, SObject t, float mX, float mY, out float outx, out float outy)
        {
            IRolTrans(o, mX, mY, out outx, out outy, false);
            ARolTrans(o, outx, outy, out outx, out outy, false);
            ARolTrans(t, outx, outy, out outx, out outy, true);
            IRolTrans(t, outx, outy, out outx, out outy, true);
        }

        void RolTrans1(SObject t, float mX, float mY, out float outx, out float outy)
        {
            ARolTrans(t, mX, mY, out outx, out outy, true);
            IRolTrans(t, outx, outy, out outx, out outy, true);
        }

        /// <summary>
        /// Standard 2D rotation about MidX/MidY; true uses +Angle and false uses -Angle, so the two
        /// settings are inverses.
        /// </summary>
        void ARolTrans(SObject o, float mX, float mY, out float outx, out float outy, bool f)
        {
            double XX = mX - o.MidX;
            double YY = mY - o.MidY;
            double cos, sin;
            if (f)
            {
                cos = Math.Cos(o.Angle * Math.PI / 180);
                sin = Math.Sin(o.Angle * Math.PI / 180);
            }
            else
            {
                cos = Math.Cos(-o.Angle * Math.PI / 180);
                sin = Math.Sin(-o.Angle * Math.PI / 180);

            }
            double X1 = (XX) * cos - (YY) * sin;
            double Y1 = (XX) * sin + (YY) * cos;
            mX = o.MidX + (float)X1;
            mY = o.MidY + (float)Y1;
            outx = mX;
            outy = mY;
        }

        /// <summary>
        /// Same rotation as ARolTrans, but about the image centre (myX + RolX, myY + RolY) by
        /// imgAngle.
        /// </summary>
        void IRolTrans(SObject o, float mX, float mY, out float outx, out float outy, bool f)
        {
            double XX = mX - (o.SX + o.Width / 2);
            double YY = mY - (o.SY + o.Height / 2);
            double cos, sin;
            if (f)
            {
                cos = Math.Cos(o.imgAngle * Math.PI / 180);
                sin = Math.Sin(o.imgAngle * Math.PI / 180);
            }
            else
            {
                cos = Math.Cos(-o.imgAngle * Math.PI / 180);
                sin = Math.Sin(-o.imgAngle * Math.PI / 180);
            }
            double X1 = (XX) * cos - (YY) * sin;
            double Y1 = (XX) * sin + (YY) * cos;
            mX = o.SX + o.Width / 2 + (float)X1;
            mY = o.SY + o.Height / 2 + (float)Y1;
            outx = mX;
            outy = mY;
        }

        /// <summary>
        /// Projects the world bounding box to the screen through the depth factor, stores the
        /// result in rrr and returns it.
        /// </summary>
        public RectangleF GetRefreshRect()
        {
            float x, y;
            GetScreenTransAAA(rX, rY, out x, out y);
            float x1, y1;
            GetScreenTransAAA(rX + rWidth, rY + rHeight, out x1, out y1);
            rrr = new RectangleF(x, y, x1 - x, y1 - y);
            return rrr;
        }

        /// <summary>
        /// Projects relative to the camera centre but places the result around CamWidth/2 and
        /// CamHeight/2 of the view.
        /// </summary>
        void GetScreenTransAAA(float wX, float wY, out float outx, out float outy)
        {
            float tx = wX - n_SimPanel.SimPanel.CamMidX;
            float ty = wY - n_SimPanel.SimPanel.CamMidY;

            outx = n_SimPanel.SimPanel.CamWidth / 2 + tx * GetFZTrans();
            outy = n_SimPanel.SimPanel.CamHeight / 2 + ty * GetFZTrans();

        }

        /// <summary>
        /// World to screen: undoes the body rotation about the centre, then scales the offset from
        /// CamMidX/CamMidY by the depth factor.
        /// </summary>
        protected void GetScreenTrans(float wX, float wY, out float outx, out float outy)
        {
            float XX = wX - MidX;
            float YY = wY - MidY;

            double cos = Math.Cos(-Angle * Math.PI / 180);
            double sin = Math.Sin(-Angle * Math.PI / 180);
            double X1 = (XX) * cos - (YY) * sin;
            double Y1 = (XX) * sin + (YY) * cos;
            outx = MidX + (float)X1;
            outy = MidY + (float)Y1;

            float tx = outx - n_SimPanel.SimPanel.CamMidX;
            float ty = outy - n_SimPanel.SimPanel.CamMidY;

            outx = n_SimPanel.SimPanel.CamMidX + tx * GetFZTrans();
            outy = n_SimPanel.SimPanel.CamMidY + ty * GetFZTrans();
        }

        /// <summary>
        /// Divides by the same factor that GetWorldTrans multiplies by, turning a distance from the
        /// camera centre back into screen scale.
        /// </summary>
        protected float GetXT(float x)
        {
            float tx = x - n_SimPanel.SimPanel.CamMidX;
            return tx / GetZTrans() + n_SimPanel.SimPanel.CamMidX;
        }

        protected float GetYT(float y)
        {
            float ty = y - n_SimPanel.SimPanel.CamMidY;
            return ty / GetZTrans() + n_SimPanel.SimPanel.CamMidY;
        }

        /// <summary>
        /// Depth scale relative to the camera; an object 500 beyond CamZ gives 0.5.
        /// </summary>
        protected float GetZTrans()
        {
            return (Z - n_SimPanel.SimPanel.CamZ)/1000;
        }

        /// <summary>
        /// Reciprocal of GetZTrans, for example 1000 / 500 = 2. Depth gaps smaller than 1 in
        /// magnitude are treated as 1, so the factor never exceeds 1000 in magnitude.
        /// </summary>
        protected float GetFZTrans()
        {
            float z = Z - n_SimPanel.SimPanel.CamZ;
            if (Math.Abs(z) < 1) z = 1;
            return 1000 / z;
        }



    }
}
