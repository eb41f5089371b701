/*
 * Draws one connection point of a hardware module and the wires, hints and labels that start from
 * it, and tests mouse hits against it. Each Port stores an offset from its owner's centre, a
 * facing direction and a comma-delimited function list. It links either to a TargetPort, whose
 * setter keeps the target's PrePort pointing back, or to a whole TargetModule. Static Init builds
 * the shared pens, brushes and font that the draw methods use, so it has to run before any of
 * them. Draw2 draws wires, optionally routed through the panel's mid-port list, and link hints to
 * matching MASTER ports; Draw3 draws the port body; DrawHighLight draws the hover label;
 * DrawLineIndex repeats the wire geometry in index-encoded colours. isMouseInPort uses the same
 * square and GetArea rectangle as Draw3, and the static C_Rol sets how curved every wire is.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using n_OS;
using n_GUIcoder;
using n_MainSystemData;
using n_MyObject;
using n_MyObjectList;
using n_MidPortList;
using n_ImagePanel;
using n_UserModule;

namespace n_HardModule
{
	public class Port
	{
		/// <summary>
		/// Unscaled width and height in pixels of bus-port rectangles for each function; GetArea
		/// and GetArea0 swap them for ports facing left or right.
		/// </summary>
		const int DATA_ZWireH = 17;
		const int DATA_ZWireW = 25;
		const int POWER_ZWireH = 17;
		const int POWER_ZWireW = 15;
		const int MOTOR_ZWireH = 17;
		const int MOTOR_ZWireW = 15;
		const int IO3_ZWireH = 17;
		const int IO3_ZWireW = 21;

		/// <summary>
		/// Marker characters for ExtValue: isNumIdxPort compares the first character and
		/// isNotUsePort the second character, both against '0'.
		/// </summary>
		public const char ExtNull_old = ' ';
		public const char ExtNull = '*';
		public const char Ext0_DigitalSave = '0';
		public const char Ext1_GD32Unused = '0';

		/// <summary>
		/// Square half-size in unscaled pixels (8 for ",ZX," ports, 4 otherwise) and its double;
		/// PortR and Port2R are the same values scaled once in the constructor.
		/// </summary>
		private int cPortR;
		private int cPort2R;
		private float PortR;
		private float Port2R;
		public string Name;
		public string TempName;
		public string ClientType;
		public string FuncName;
		public string Style;
		/// <summary>
		/// DirType is the current facing used for curve handles and labels; SourceDirType keeps the
		/// constructor's value so ResetLocation can restore it.
		/// </summary>
		public E_DirType DirType;
		public E_DirType SourceDirType;
		public string ExtValue;
		private int v_midPortIndex;
		/// <summary>
		/// SourceX/SourceY are the unscaled offsets from the owner's centre; X/Y are the offsets
		/// actually drawn and hit-tested after ResetLocation applies the owner's CScale.
		/// </summary>
		public float SourceX;
		public float SourceY;
		public float X;
		public float Y;
		/// <summary>
		/// Owner is the module this port sits on. A non-null TargetModule makes Draw2 draw an arrow
		/// toward that module instead of a wire. PrePort is written only by the TargetPort setter
		/// of the port that links here. SamePort gets a blinking line while the owner is hovered.
		/// </summary>
		public HardModule Owner;
		private Port v_TargetPort;
		public HardModule TargetModule;
		public Port PrePort;
		public Port SamePort;
		/// <summary>
		/// A string of '0'/'1' flags compared position by position against bus masters in Draw2's
		/// hint matching.
		/// </summary>
		public string SubPortConfig;
		public bool isBus;
		public bool CanChange;
		public int Index;
		public bool isDeal;
		/// <summary>
		/// Index into the PortPenList pen arrays; the constructor keeps it in the range 0 to 9.
		/// </summary>
		public int ColorIndex;
		public int I_Addr;
		public int V_Addr;
		public int Net_Index;
		public int Input_Addr;
		public int Output_Addr;
		/// <summary>
		/// Set only for the exact function list ",ZX,"; it doubles the port size and selects the
		/// ZZXX wire pens.
		/// </summary>
		bool isZX;
		public int C_Index;

		/// <summary>
		/// Shared by every Port, so the colours given to ordinary ports depend on the order in
		/// which they are constructed.
		/// </summary>
		static int DefautColorIndex = 0;
		/// <summary>
		/// Length of each curve handle as a percentage of wire distance; 0 draws straight segments.
		/// For example, C_Rol 50 on a 200-pixel wire gives handles 100 pixels long.
		/// </summary>
		public static int C_Rol = 50;

		public int MidPortIndex { get { return v_midPortIndex; } set { v_midPortIndex = value; } }
		/// <summary>
		/// Keeps a back link: the old target's PrePort is cleared before the switch and the new
		/// target's PrePort is set to this port, so a port is referenced as PrePort only by the
		/// port currently aiming at it.
		/// </summary>
		public Port TargetPort
		{
			get
			{
				return v_TargetPort;
			}

			set
			{
				if (v_TargetPort != null) v_TargetPort.PrePort = null;

				v_TargetPort = value;
				if (v_TargetPort != null) v_TargetPort.PrePort = this;
			}
		}

		/// <summary>
		/// Creates the static drawing resources. Colours depend on SystemData.isBlack and ColorType
		/// as read during this call, so later changes to those settings show only after Init runs
		/// again.
		/// </summary>
		public static void Init()
		{
			ADBluePen = new Pen(Color.FromArgb(0xe1, 0xe1, 45));
			BackBlockBrush = new SolidBrush(Color.FromArgb(50, 50, 50));
			BackLinePenOn1 = new Pen(Color.Olive, 3.0f);
			BackLinePenOn = new Pen(Color.Yellow, 3.0f);
			ForLinePenOn = new Pen(Color.Yellow, 1.0f);

			LineIndexPen = new Pen(Color.Black, 5.0f);

			if (SystemData.isBlack)
				INTERFACEBackLinePen = new Pen(Color.White, 3.0f);
			else
				INTERFACEBackLinePen = new Pen(Color.Black, 3.0f);

			// The module-link pen is dashed, with a round start and a filled 5 by 4 arrow at the
			// end pointing at the target module.
			AdjustableArrowCap bigArrow = new AdjustableArrowCap(5.0f, 4.0f, true);
			INTERFACEBackLinePen.StartCap = LineCap.Round;
			INTERFACEBackLinePen.CustomEndCap = bigArrow;
			INTERFACEBackLinePen.DashStyle = DashStyle.Dash;

			if (SystemData.isBlack)
			{
				PortPreLinkPen = new Pen(Color.Silver, 1.0f);
				IPortPreLinkPen = new Pen(Color.LightGreen, 2.0f);
			}
			else
			{
				PortPreLinkPen = new Pen(Color.DarkSeaGreen, 1.0f);
				IPortPreLinkPen = new Pen(Color.DarkSeaGreen, 2.0f);
			}
			IPortPreLinkPen.DashStyle = DashStyle.Dash;

			PortPreLinkPen.DashStyle = DashStyle.Dash;

			HighLightPortPen = new Pen(Color.Yellow, 3.0f);
			if (SystemData.ColorType == 0)
				bHighLightPortBrush = new SolidBrush(Color.FromArgb(0x0, 0x80, 0xff));
			else
				bHighLightPortBrush = new SolidBrush(Color.DarkSlateGray);

			rHighLightPortBrush = new SolidBrush(Color.FromArgb(0xff, 0, 0));
			cHighLightPortBrush = new SolidBrush(Color.FromArgb(0xff, 0xff, 0x00));
			mHighLightPortBrush = new SolidBrush(Color.FromArgb(0xff, 0xff, 0x00));
			if (SystemData.ColorType == 0)
				BlackBrush = new SolidBrush(Color.RoyalBlue);
			else
				BlackBrush = new SolidBrush(Color.FromArgb(30, 45, 50));
			f = new Font("Courier New", 12.0f);

			// Also seeds the random generator that the constructor uses to rotate default wire
			// colours.
			R = new System.Random(DateTime.Now.Millisecond);
		}

		/// <summary>
		/// Copies the layout data, then derives size, colour and editability from the exact
		/// function-list string. PortR is scaled with HardModule.Scale here and is not recomputed
		/// by ResetLocation.
		/// </summary>
		public Port(HardModule vOwner, int i, string vName, string vFuncType, string vFuncName, string vStyle, string vSubPortConfig, E_DirType vDirType, float vX, float vY, bool v_isBus, string vExtValue)
		{
			Owner = vOwner;
			Index = i;
			Name = vName;
			ClientType = vFuncType;
			FuncName = vFuncName;
			Style = vStyle;
			SubPortConfig = vSubPortConfig;
			SourceDirType = vDirType;
			DirType = SourceDirType;
			ExtValue = vExtValue;
			SourceX = vX;
			SourceY = vY;
			X = vX;
			Y = vY;
			SamePort = null;

			if (FuncName == ",ZX,")
			{
				isZX = true;
				cPortR = 8;
			}
			else
			{
				isZX = false;
				cPortR = 4;
			}

			cPort2R = cPortR * 2;

			// Power and ground ports get fixed colours. For ground, ColorIndex is 6 under
			// ColorType 0 and 0 otherwise.
			if (FuncName == ",VCC,") ColorIndex = 2;
			else if (FuncName == ",VCCA,") ColorIndex = 2;
			else if (FuncName == ",VCC6V-9V,") ColorIndex = 1;
			else if (FuncName == ",VCC3.3V,") ColorIndex = 3;
			else if (FuncName == ",GND,")
			{
				if (SystemData.ColorType == 0)
					ColorIndex = 6;
				else
					ColorIndex = 0;
			}
			else
			{
				// R is created here as well, so construction also works if Init has not run.
				if (R == null) R = new System.Random(DateTime.Now.Millisecond);
				ColorIndex = DefautColorIndex;
				// Ordinary ports take the current shared index, which then steps by 3 or 4 modulo
				// 10 and skips 0 and 2, the indexes given to ground and VCC. Example: 7 plus 3
				// gives 0, which then becomes 4 or 5; 9 plus 3 gives 2, which becomes 6 or 7. The
				// first ordinary port still gets the initial 0.
				DefautColorIndex += 3 + R.Next(0, 2);
				DefautColorIndex %= 10;
				if (DefautColorIndex == 0 || DefautColorIndex == 2)
				{
					DefautColorIndex += 4 + R.Next(0, 2);
				}
			}

			// -1 means the wire has no intermediate route in the mid-port list.
			MidPortIndex = -1;
			if (FuncName == ",LINE,")
				CanChange = true;
			else
				CanChange = false;
			// Goes through the setter; the backing field is still null here, so no other port's
			// PrePort is touched.
			TargetPort = null;
			isBus = v_isBus;
			isDeal = false;

			PortR = cPortR * HardModule.Scale;
			Port2R = cPort2R * HardModule.Scale;
		}


		/// <summary>
		/// Needs ExtValue to be non-null with at least one character; otherwise the indexer throws.
		/// </summary>
		public bool isNumIdxPort()
		{
			if (ExtValue[0] == Ext0_DigitalSave) return true;
			return false;
		}


		/// <summary>
		/// Needs ExtValue to have at least two characters; it tests the second character, not the
		/// first one used by isNumIdxPort.
		/// </summary>
		public bool isNotUsePort()
		{
			if (ExtValue[1] == Ext1_GD32Unused) return true;
		
			return false;
		}


		

		/// <summary>
		/// Rebuilds the drawn offset from the unscaled source and restores the original direction;
		/// for example, SourceX 10 with CScale 2 gives X 20.
		/// </summary>
		public void ResetLocation()//缩放模块时被调用 用来重新布局质线
		{
			X = SourceX * Owner.CScale;
			Y = SourceY * Owner.CScale;
			DirType = SourceDirType;
		}

		public void Draw1(Graphics g)
		{
		}

		/// <summary>
		/// Picks one drawing case in priority order: arrow to a module, wire to a port, unfinished
		/// routed wire, or link hints. Afterwards it adds the SamePort line. Coordinates are the
		/// owner's MidX/MidY plus this port's offset.
		/// </summary>
		public void Draw2(Graphics g, MyObjectList myObjectList)
		{
			float sx = Owner.MidX + X;
			float sy = Owner.MidY + Y;
			// The arrow is aimed at the target module's centre but stops short of it.
			if (TargetModule != null)
			{
				float Dx1, Dy1, D = 0, Dx = 0, Dy = 0, Length, Power;
				PointF p1, p2, p3, p4;
				float MinDistance;
				Dx1 = TargetModule.MidX;
				Dy1 = TargetModule.MidY;

				Dx = Dx1 - sx;
				Dy = Dy1 - sy;
				Length = (float)Math.Sqrt(Dx * Dx + Dy * Dy);
				Dx = Dx / Length;
				Dy = Dy / Length;

				// Half the module's diagonal; a 100 by 60 module gives about 58.3, so the arrow
				// ends that far before the centre along the connecting line, at or outside the
				// module's corners.
				float w = TargetModule.Width / 2;
				float h = TargetModule.Height / 2;
				MinDistance = (float)Math.Sqrt(w * w + h * h);
				Dx1 = Dx1 - MinDistance * Dx;
				Dy1 = Dy1 - MinDistance * Dy;
				float dx = Math.Abs(sx - Dx1);
				float dy = Math.Abs(sy - Dy1);
				float MaxDistance = (float)Math.Sqrt(dx * dx + dy * dy);

				// Only the start gets a handle, taken as C_Rol percent of the shortened distance.
				Power = MaxDistance * C_Rol / 100;

				p1 = new PointF(sx, sy);
				p2 = GetDirPoint(Power, p1, DirType);
				p3 = new PointF(Dx1, Dy1);
				// The end control point equals the end point, so the curve leaves the port along
				// DirType and reaches the arrow head with no handle bending it at that end.
				p4 = new PointF(Dx1, Dy1);
				g.DrawBezier(INTERFACEBackLinePen, p1, p2, p4, p3);
			}
			else if (TargetPort != null)
			{
				// Wires that start on a module packed inside another (PackOwner set) are not
				// drawn.
				if (Owner.PackOwner != null) return;

				float Dx1, Dy1, D = 0, Dx = 0, Dy = 0, Length, Power;
				PointF p1, p2, p3, p4;
				Dx1 = TargetPort.X + TargetPort.Owner.MidX;
				Dy1 = TargetPort.Y + TargetPort.Owner.MidY;
				// Pens come from PortPenList by ColorIndex, so ColorIndex has to stay inside those
				// arrays.
				Pen BackLinePen = PortPenList.BackLinePen[ColorIndex];
				if (isZX) BackLinePen = PortPenList.ZZXXLinePen[ColorIndex];

				Pen ForLinePen = PortPenList.ForeLinePen[ColorIndex];

				// Highlight pens are used when the mouse is over this port or when the canvas's
				// taken module and port indexes match this port.
				if (this == myObjectList.MouseOnPort || (Owner.Index == G.CGPanel.TakeMoIndex && Index == G.CGPanel.TakePoIndex))
				{
					BackLinePen = BackLinePenOn;
					ForLinePen = ForLinePenOn;
				}

				Dx = Math.Abs(sx - Dx1);
				Dy = Math.Abs(sy - Dy1);
				Length = (float)Math.Sqrt(Dx * Dx + Dy * Dy);
				Power = Length * C_Rol / 100;
				// With a routed wire and curves enabled, the handles are a fixed 50 pixels instead
				// of growing with the straight-line distance between the ends.
				if (MidPortIndex != -1 && C_Rol != 0) Power = 50;
				p1 = new PointF(sx, sy);
				p2 = GetDirPoint(Power, p1, DirType);
				p3 = new PointF(Dx1, Dy1);
				p4 = GetDirPoint(Power, p3, TargetPort.DirType);
				// A wire with no route is a single cubic Bezier: start, start handle, end handle,
				// end.
				if (MidPortIndex == -1)
				{
					g.DrawBezier(BackLinePen, p1, p2, p4, p3);
					g.DrawBezier(ForLinePen, p1, p2, p4, p3);
				}
				else
				{
					// Passes this port and its target to the route's entry in the mid-port list
					// before its points are read.
					myObjectList.GPanel.myMidPortList.SetPort(MidPortIndex, this, TargetPort);

						// The array holds 4 + 3n points, i.e. 3(n+1)+1, which is the count
						// DrawBeziers requires; 2 mid points give 10 points and 3 segments. The
						// count is read through G.CGPanel and the points through the owner's
						// panel, so the code relies on both naming the same list.
						int Length0 = G.CGPanel.myMidPortList.GetLength(MidPortIndex);
						PointF[] p = new PointF[4 + Length0 * 3];
						p[0] = p1;
						p[1] = p2;
						// The first pass places only the anchors at 3+3i, so the second pass can
						// read the anchors on both sides of each mid point.
						for (int i = 0; i < Length0; i++)
						{
							MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
							PointF pf = new PointF(m.X, m.Y);

							p[2 + i * 3 + 1] = pf;
						}
						p[2 + Length0 * 3] = p4;
						p[3 + Length0 * 3] = p3;

						for (int i = 0; i < Length0; i++)
						{
							MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
							PointF pc = new PointF(m.X, m.Y);

							// Each mid point's handles follow the line from the previous anchor at
							// 3i (the start for the first) to the next anchor at 3i+6 (the end for
							// the last), divided by 7. Neighbours at (0,0) and (70,14) give
							// handles 10 and 2 away on each side.
							float dx0 = p[2 + i * 3 + 4].X - p[2 + i * 3 - 2].X;
							float dy0 = p[2 + i * 3 + 4].Y - p[2 + i * 3 - 2].Y;
							dx0 /= 7.0f;
							dy0 /= 7.0f;

							// With C_Rol 0 the handles collapse onto the anchors and DrawLines
							// joins all the points with straight segments; the duplicated points
							// add no visible bends.
							if (C_Rol == 0)
							{
								dx0 = 0.0f;
								dy0 = 0.0f;
							}

							PointF p_left = new PointF(m.X - dx0, m.Y - dy0);
							PointF p_right = new PointF(m.X + dx0, m.Y + dy0);

							p[2 + i * 3] = p_left;
							p[2 + i * 3 + 2] = p_right;
						}

						if (C_Rol != 0)
						{
							g.DrawBeziers(BackLinePen, p);
							g.DrawBeziers(ForLinePen, p);
						}
						else
						{
							g.DrawLines(BackLinePen, p);
							g.DrawLines(ForLinePen, p);
						}
				}
			}
			else if (TargetPort == null && MidPortIndex != -1)
			{
				if (Owner.PackOwner != null) return;

				// A route with no points left is deleted and the index reset, and nothing is drawn
				// on this pass.
				if (G.CGPanel.myMidPortList.GetLength(MidPortIndex) == 0)
				{
					G.CGPanel.myMidPortList.Delete(MidPortIndex);
					MidPortIndex = -1;
					return;
				}

				// With no target yet, the wire ends at the route's last mid point.
				MidPort mp = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, G.CGPanel.myMidPortList.GetLength(MidPortIndex) - 1);

				Pen BackLinePen = PortPenList.BackLinePen[ColorIndex];
				Pen ForLinePen = PortPenList.ForeLinePen[ColorIndex];

				if (this == myObjectList.MouseOnPort || (Owner.Index == G.CGPanel.TakeMoIndex && Index == G.CGPanel.TakePoIndex))
				{
					BackLinePen = BackLinePenOn;
					ForLinePen = ForLinePenOn;
				}

				float Dx1, Dy1, Dx, Dy, Length, Power;
				PointF p1, p2;
				Dx1 = mp.X;
				Dy1 = mp.Y;

				Dx = Math.Abs(sx - Dx1);
				Dy = Math.Abs(sy - Dy1);

				Length = (float)Math.Sqrt(Dx * Dx + Dy * Dy);
				Power = Length * C_Rol / 100;
				if (MidPortIndex != -1 && C_Rol != 0) Power = 50;
				p1 = new PointF(sx, sy);
				p2 = GetDirPoint(Power, p1, DirType);
				myObjectList.GPanel.myMidPortList.SetPort(MidPortIndex, this, TargetPort);

					int Length0 = G.CGPanel.myMidPortList.GetLength(MidPortIndex);
					PointF[] p = new PointF[4 + Length0 * 3];
					p[0] = p1;
					p[1] = p2;
					for (int i = 0; i < Length0; i++)
					{
						MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
						PointF pf = new PointF(m.X, m.Y);

						p[2 + i * 3 + 1] = pf;
					}
					// The end handle and the end are both the last mid point, so that point is
					// also its own next anchor; its handles then point along the direction from
					// the previous anchor.
					p[2 + Length0 * 3] = new PointF(mp.X, mp.Y);
					p[3 + Length0 * 3] = new PointF(mp.X, mp.Y);

					for (int i = 0; i < Length0; i++)
					{
						MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);

						float dx0 = p[2 + i * 3 + 4].X - p[2 + i * 3 - 2].X;
						float dy0 = p[2 + i * 3 + 4].Y - p[2 + i * 3 - 2].Y;
						dx0 /= 7.0f;
						dy0 /= 7.0f;

						if (C_Rol == 0)
						{
							dx0 = 0.0f;
							dy0 = 0.0f;
						}

						PointF p_left = new PointF(m.X - dx0, m.Y - dy0);
						PointF p_right = new PointF(m.X + dx0, m.Y + dy0);

						p[2 + i * 3] = p_left;
						p[2 + i * 3 + 2] = p_right;
					}
					if (C_Rol != 0)
					{
						g.DrawBeziers(BackLinePen, p);
						g.DrawBeziers(ForLinePen, p);
					}
					else
					{
						g.DrawLines(BackLinePen, p);
						g.DrawLines(ForLinePen, p);
					}
			}
			else if ((isBus || Owner.myObjectList.MouseOnObject != null || Owner.myObjectList.SelectPort != null) &&
				FuncName != ",PULL," && FuncName != ",UNUSED," && FuncName != ",C-Analog," && FuncName != ",C-Digital," && !myObjectList.isModuleLib &&
				Owner.PackOwner == null && (Owner.myObjectList.MouseOnObject == Owner || Owner.myObjectList.SelectPort == this)&&
				(Owner.myObjectList.MouseOnPort == null || Owner.myObjectList.MouseOnPort == this) && ClientType == "CLIENT")
			{
				// Reached only with no target and no route, and when the long condition above
				// holds: a CLIENT port that is hovered or selected outside the module library. It
				// then draws a dashed preview curve to each MASTER port and bus wire on other
				// control modules that this port could be linked to.
				foreach (MyObject m in myObjectList)
				{
					if (!(m is HardModule)) continue;
					HardModule Hm = (HardModule)m;
					if (!Hm.isControlModule) continue;
					if (Hm == Owner) continue; //不能是本对象

					Port[] PList = Hm.PORTList;
					for (int i = 0; i < PList.Length; i++)
					{
						// Ports on a module packed inside another are skipped unless the pack
						// exposes its master ports, the module's image is SYS_iport, or the port's
						// function list is exactly ",UART,".
						if(!Hm.PackOpenMPort && Hm.PackOwner!=null && Hm.ImageName!="SYS_iport" && PList[i].FuncName!=",UART,") continue;

						if (PList[i].ClientType != "MASTER" && FuncName != ",PULL,") continue;

						// A master offering RxD or TxD pairs only with a client whose own list
						// names RxD or TxD, even if some other function would have matched.
						if (PList[i].FuncName.IndexOf(",RxD,") != -1				
						    || PList[i].FuncName.IndexOf(",TxD,") != -1
						    )
						{
							if (FuncName.IndexOf(",RxD,") == -1
							    && FuncName.IndexOf(",TxD,") == -1
							    ) continue;
						}

						// An exact ",RxD," client matches any master list containing ",RxD" with
						// no closing comma, so longer names that begin with RxD also match; TxD
						// works the same way.
						bool lixian1 = (FuncName == ",RxD," && PList[i].FuncName.IndexOf(",RxD") != -1);
						bool lixian2 = (FuncName == ",TxD," && PList[i].FuncName.IndexOf(",TxD") != -1);
						
						bool isIntQueue = false;
						// Under the VM CPU type, an INT client also pairs with masters listing IN.
						// The comma appended to the master's list lets a final ",IN" with no
						// closing comma match as well: ",A,IN" becomes ",A,IN," and contains
						// ",IN,".
						if (GUIcoder.cputype1=="VM" && FuncName == ",INT," && (PList[i].FuncName + ",").IndexOf(",IN,") != -1)
						{
							isIntQueue = true;
						}
						// A VCCA client looks for the 3.3 V supply or the plain VCC supply
						// depending on GUIcoder.isVCC3_3.
						string need = FuncName;
						if(FuncName == ",VCCA,")
						{
							if(GUIcoder.isVCC3_3)
								need=",VCC3.3V,";
							else
								need=",VCC,";
						}

						// Matching is a substring search for the comma-wrapped name; the
						// surrounding commas stop ",VCC," from matching a list containing
						// ",VCC3.3V,".
						if (PList[i].FuncName.IndexOf(need) != -1
						    || need == ",PULL,"
						    || lixian1
						    || lixian2
						    || isIntQueue
						    )
						{
							float Dx1, Dy1, D = 0, Dx = 0, Dy = 0, Length, Power;
							PointF p1, p2, p3, p4;

							Dx1 = PList[i].X + PList[i].Owner.MidX;
							Dy1 = PList[i].Y + PList[i].Owner.MidY;

							Dx = Math.Abs(sx - Dx1);
							Dy = Math.Abs(sy - Dy1);
							Length = (float)Math.Sqrt(Dx * Dx + Dy * Dy);
							// Hint handles are always half the distance, whatever C_Rol is, so
							// hints stay curved even when wires are drawn straight; a distance of
							// 120 gives handles of 60.
							Power = Length * 50 / 100;
							p1 = new PointF(sx, sy);
							p2 = GetDirPoint(Power, p1, DirType);
							p3 = new PointF(Dx1, Dy1);
							p4 = GetDirPoint(Power, p3, PList[i].DirType);

							// PortPreLinkPen is a single shared static pen whose colour is
							// rewritten before each hint, so the colour depends only on the needed
							// function.
							if (need == ",VCC," || need == ",VCC3.3V," || need == ",VCC6V-9V,")
								PortPreLinkPen.Color = Color.Coral;
							else if(need == ",GND,")
								PortPreLinkPen.Color = Color.CornflowerBlue;
							else
								PortPreLinkPen.Color = Color.MediumSeaGreen;

							g.DrawBezier(PortPreLinkPen, p1, p2, p4, p3);
						}
					}

					Port[] ZWireList = Hm.ZWireList;
					// isBus is part of the loop condition, so only bus ports scan the module's
					// ZWireList.
					for (int i = 0; isBus && i < ZWireList.Length; i++)
					{
						if (ZWireList[i].ClientType != "MASTER") continue;

						// When both configs exist and have the same length, any position where
						// this port has '1' and the master has '0' rules the master out. "110"
						// against "100" fails at the second character, while "100" against "110"
						// passes. Null configs or configs of different length are not compared.
						if (ZWireList[i].SubPortConfig != null && SubPortConfig != null && ZWireList[i].SubPortConfig.Length == SubPortConfig.Length)
						{
							bool isCheckBreak = false;
							for (int j = 0; j < SubPortConfig.Length; j++)
							{
								if (SubPortConfig[j] == '1' && ZWireList[i].SubPortConfig[j] == '0')
								{
									isCheckBreak = true;
									break;
								}
							}
							if (isCheckBreak) continue;
						}

						// The master's list must contain this port's whole function list. The hint
						// uses C_Rol-scaled handles and the dashed IPortPreLinkPen.
						if (ZWireList[i].FuncName.IndexOf(FuncName) != -1)
						{
							float Dx1, Dy1, D = 0, Dx = 0, Dy = 0, Length, Power;
							PointF p1, p2, p3, p4;

							Dx1 = ZWireList[i].X + ZWireList[i].Owner.MidX;
							Dy1 = ZWireList[i].Y + ZWireList[i].Owner.MidY;

							Dx = Math.Abs(sx - Dx1);
							Dy = Math.Abs(sy - Dy1);
							Length = (float)Math.Sqrt(Dx * Dx + Dy * Dy);
							Power = Length * C_Rol / 100;
							p1 = new PointF(sx, sy);
							p2 = GetDirPoint(Power, p1, DirType);
							p3 = new PointF(Dx1, Dy1);
							p4 = GetDirPoint(Power, p3, ZWireList[i].DirType);
							g.DrawBezier(IPortPreLinkPen, p1, p2, p4, p3);
						}
					}
				}
			}

			// Outside the module library, hovering the owner draws a line to SamePort, but only on
			// repaints where ImagePanel.Flash is true.
			if (Owner.myObjectList.isModuleLib) { }//库里的模块不显示其接口的连着的对象
			else if (Owner.myObjectList.MouseOnObject == Owner)
			{
				if (SamePort != null)
				{
					float osx = Owner.MidX + X;
					float osy = Owner.MidY + Y;
					float tsx = SamePort.X + SamePort.Owner.MidX;
					float tsy = SamePort.Y + SamePort.Owner.MidY;
					if (ImagePanel.Flash)
					{
						g.DrawLine(BackLinePenOn1, osx, osy, tsx, tsy);
						g.DrawLine(ForLinePenOn, osx, osy, tsx, tsy);
					}
				}
			}
		}

		/// <summary>
		/// Fills the port body centred at the owner's centre, computed from SX/SY plus half its
		/// size, offset by X/Y.
		/// </summary>
		public void Draw3(Graphics g)
		{
			float sx = Owner.SX + Owner.Width / 2f;
			float sy = Owner.SY + Owner.Height / 2f;
			Size Area0;
			Size Area;
			// A bus port is two centred rectangles: GetArea outside and GetArea0, 4 pixels smaller
			// before scaling, inside. POWER, MOTOR and IO3 use one brush for both, so they show a
			// single block; a POWER port facing up at scale 1 is 15 by 17 outside and 11 by 13
			// inside. Only Style "IO6" shows a two-tone border.
			if (isBus)
			{
				Area0 = GetArea0();
				Area = GetArea();

				Brush FBrush = null;
				Brush BBrush = null;
				if (FuncName == ",POWER,")
				{
					FBrush = Brushes.Orange;
					BBrush = Brushes.Orange;
					g.FillRectangle(FBrush
					                , sx + X - Area.Width / 2, sy + Y - Area.Height / 2, Area.Width, Area.Height);
					g.FillRectangle(BBrush
					                , sx + X - Area0.Width / 2, sy + Y - Area0.Height / 2, Area0.Width, Area0.Height);
				}
				else if (FuncName == ",MOTOR,")
				{
					FBrush = Brushes.LightGreen;
					BBrush = Brushes.LightGreen;
					g.FillRectangle(FBrush
					                , sx + X - Area.Width / 2, sy + Y - Area.Height / 2, Area.Width, Area.Height);
					g.FillRectangle(BBrush
					                , sx + X - Area0.Width / 2, sy + Y - Area0.Height / 2, Area0.Width, Area0.Height);
				}
				else if (FuncName == ",IO3,")
				{
					FBrush = Brushes.SlateBlue;
					BBrush = Brushes.SlateBlue;
					g.FillRectangle(FBrush
					                , sx + X - Area.Width / 2, sy + Y - Area.Height / 2, Area.Width, Area.Height);
					g.FillRectangle(BBrush
					                , sx + X - Area0.Width / 2, sy + Y - Area0.Height / 2, Area0.Width, Area0.Height);
				}
				else
				{
					if (Style == "IO6")
					{ FBrush = Brushes.CornflowerBlue; BBrush = Brushes.LightSteelBlue; }
					else if (Style == "IO3")
					{ FBrush = Brushes.Silver; BBrush = Brushes.Silver; }
					else
					{ FBrush = Brushes.SlateBlue; BBrush = Brushes.SlateBlue; }

					g.FillRectangle(FBrush
					                , sx + X - Area.Width / 2, sy + Y - Area.Height / 2, Area.Width, Area.Height);
					g.FillRectangle(BBrush
					                , sx + X - Area0.Width / 2, sy + Y - Area0.Height / 2, Area0.Width, Area0.Height);
				}
			}
			else
			{
				// Non-bus client ports of packed modules are not drawn.
				if (ClientType == "CLIENT" && Owner.PackOwner != null) return;

				Brush FBrush = null;
				Pen LBrush = null;
				// Fill and outline follow the first rule that matches: exact power, ground and
				// unused names, then client or other ports. Ports with ",AD," anywhere in their
				// list are khaki, and non-client ports flagged by isNotUsePort are whitesmoke.
				if (FuncName == ",VCC,")
				{
					FBrush = Brushes.Firebrick;
					LBrush = Pens.DarkRed;
				}
				else if (FuncName == ",VCC3.3V,")
				{
					FBrush = Brushes.IndianRed;
					LBrush = Pens.Firebrick;					
				}
				else if (FuncName == ",VCC6V-9V,")
				{
					FBrush = Brushes.DarkRed;
					LBrush = Pens.Maroon;
				}
				else if (FuncName == ",VCCA,")
				{
					FBrush = Brushes.IndianRed;
					LBrush = Pens.DarkRed;
				}
				else if (FuncName == ",GND,")
				{
					FBrush = BlackBrush;
					if (SystemData.ColorType == 0)
						LBrush = Pens.MediumBlue;
					else
						LBrush = Pens.SlateGray;
				}
				else if (FuncName == ",UNUSED," )
				{
					FBrush = Brushes.Silver;
					LBrush = Pens.DarkOliveGreen;
				}
				else if (ClientType == "CLIENT")
				{
					if (FuncName.IndexOf(",AD,") != -1)
					{
						FBrush = Brushes.DarkKhaki;
						LBrush = Pens.Olive;
					}
					else
					{
						FBrush = Brushes.MediumSeaGreen;
						LBrush = Pens.Green;
					}
				}
				else
				{
					if (FuncName.IndexOf(",AD,") != -1)
					{
						FBrush = Brushes.DarkKhaki;
						LBrush = Pens.Olive;
					}
					else if(isNotUsePort())
					{
						FBrush = Brushes.WhiteSmoke;
						LBrush = Pens.Gray;
					}
					else
					{
						FBrush = Brushes.MediumSeaGreen;
						LBrush = Pens.Green;
					}
 				}

				// On modules flagged isYuanJian, ports are hidden in simulate mode. Otherwise they
				// are hidden while the mouse is off the module, except master ports of control
				// modules and ports of other client types.
				if (G.SimulateMode || (Owner.myObjectList.MouseOnObject != Owner && (ClientType == "CLIENT" || (ClientType == "MASTER" && !Owner.isControlModule))))
				{
					if(Owner.isYuanJian)
					{
						return;
					}
				}

				// Editable ports on "mbb" modules are drawn as outlines only: LINE ports in slate
				// gray, overridden by purple while hovered.
				if(CanChange && Owner.ImageName=="mbb")
				{
 					if (FuncName == ",LINE,")
 						LBrush = Pens.SlateGray;
 					if (Owner.myObjectList.MouseOnPort==this)
						LBrush = Pens.Purple;
					g.DrawRectangle(LBrush,sx+X-PortR,sy+Y-PortR,Port2R,Port2R);
				}
				else
				{
					// A square of side Port2R centred on the port; at scale 1 a normal port is 8
					// by 8 pixels and a ZX port 16 by 16.
					g.FillRectangle(FBrush, sx + X - PortR, sy + Y - PortR, Port2R, Port2R);
 					g.DrawRectangle(LBrush,sx+X-PortR,sy+Y-PortR,Port2R,Port2R);
				}
			}
		}

		/// <summary>
		/// Repeats Draw2's wire and unfinished-route geometry with the 5-pixel LineIndexPen, whose
		/// colour encodes the owner and port indexes instead of the wire's appearance; no hints or
		/// module arrows are drawn.
		/// </summary>
		public void DrawLineIndex(Graphics g, MyObjectList myObjectList)
		{
			float sx = Owner.MidX + X;
			float sy = Owner.MidY + Y;
			if (TargetPort != null)
			{
				if (Owner.PackOwner != null) return;

				float Dx1, Dy1, D = 0, Dx = 0, Dy = 0, Length, Power;
				PointF p1, p2, p3, p4;
				Dx1 = TargetPort.X + TargetPort.Owner.MidX;
				Dy1 = TargetPort.Y + TargetPort.Owner.MidY;

				Dx = Math.Abs(sx - Dx1);
				Dy = Math.Abs(sy - Dy1);

				Length = (float)Math.Sqrt(Dx * Dx + Dy * Dy);
				Power = Length * C_Rol / 100;
				if (MidPortIndex != -1 && C_Rol != 0) Power = 50;
				p1 = new PointF(sx, sy);
				p2 = GetDirPoint(Power, p1, DirType);
				p3 = new PointF(Dx1, Dy1);
				p4 = GetDirPoint(Power, p3, TargetPort.DirType);

				// Red is Owner.Index mod 256, green is Index mod 256 and blue is Owner.Index /
				// 256; Owner.Index 300 and Index 5 give (44, 5, 1). Color.FromArgb throws if a
				// component exceeds 255, so Owner.Index must stay below 65536.
				LineIndexPen.Color = Color.FromArgb(Owner.Index % 256, Index % 256, Owner.Index / 256);

				if (MidPortIndex == -1)
				{
					g.DrawBezier(LineIndexPen, p1, p2, p4, p3);
				}
				else
				{
						// Same point layout and handle rule as the routed case in Draw2.
						int Length0 = G.CGPanel.myMidPortList.GetLength(MidPortIndex);
						PointF[] p = new PointF[4 + Length0 * 3];
						p[0] = p1;
						p[1] = p2;
						for (int i = 0; i < Length0; i++)
						{
							MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
							PointF pf = new PointF(m.X, m.Y);

							p[2 + i * 3 + 1] = pf;
						}
						p[2 + Length0 * 3] = p4;
						p[3 + Length0 * 3] = p3;

						for (int i = 0; i < Length0; i++)
						{
							MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);

							PointF pc = new PointF(m.X, m.Y);

							float dx0 = p[2 + i * 3 + 4].X - p[2 + i * 3 - 2].X;
							float dy0 = p[2 + i * 3 + 4].Y - p[2 + i * 3 - 2].Y;
							dx0 /= 7.0f;
							dy0 /= 7.0f;

							if (C_Rol == 0)
							{
								dx0 = 0.0f;
								dy0 = 0.0f;
							}

							PointF p_left = new PointF(m.X - dx0, m.Y - dy0);
							PointF p_right = new PointF(m.X + dx0, m.Y + dy0);

							p[2 + i * 3] = p_left;
							p[2 + i * 3 + 2] = p_right;
						}

						if (C_Rol != 0)
						{
							g.DrawBeziers(LineIndexPen, p);
						}
						else
						{
							g.DrawLines(LineIndexPen, p);
						}

				}
			}
			else if (MidPortIndex != -1)
			{
				if (Owner.PackOwner != null) return;

				// Same empty-route cleanup as Draw2; whichever of the two runs first deletes the
				// route.
				if (G.CGPanel.myMidPortList.GetLength(MidPortIndex) == 0)
				{
					G.CGPanel.myMidPortList.Delete(MidPortIndex);
					MidPortIndex = -1;
					return;
				}

				MidPort mp = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, G.CGPanel.myMidPortList.GetLength(MidPortIndex) - 1);

				Pen BackLinePen = PortPenList.BackLinePen[ColorIndex];
				Pen ForLinePen = PortPenList.ForeLinePen[ColorIndex];

				if (this == myObjectList.MouseOnPort || (Owner.Index == G.CGPanel.TakeMoIndex && Index == G.CGPanel.TakePoIndex))
				{
					BackLinePen = BackLinePenOn;
					ForLinePen = ForLinePenOn;
				}

				float Dx1, Dy1, Dx, Dy, Length, Power;
				PointF p1, p2;
				Dx1 = mp.X;
				Dy1 = mp.Y;

				Dx = Math.Abs(sx - Dx1);
				Dy = Math.Abs(sy - Dy1);

				Length = (float)Math.Sqrt(Dx * Dx + Dy * Dy);
				Power = Length * C_Rol / 100;
				if (MidPortIndex != -1 && C_Rol != 0) Power = 50;
				p1 = new PointF(sx, sy);
				p2 = GetDirPoint(Power, p1, DirType);
				// Unfinished routes use a different blue: Owner.Index/256*16 + Index/256, so
				// Owner.Index 300 and Index 5 give (44, 5, 16) instead of the (44, 5, 1) used for
				// a wire with a target.
				LineIndexPen.Color = Color.FromArgb(Owner.Index % 256, Index % 256, Owner.Index / 256 * 16 + Index / 256);

					int Length0 = G.CGPanel.myMidPortList.GetLength(MidPortIndex);
					PointF[] p = new PointF[4 + Length0 * 3];
					p[0] = p1;
					p[1] = p2;
					for (int i = 0; i < Length0; i++)
					{
						MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);
						PointF pf = new PointF(m.X, m.Y);

						p[2 + i * 3 + 1] = pf;
					}
					p[2 + Length0 * 3] = new PointF(mp.X, mp.Y);
					p[3 + Length0 * 3] = new PointF(mp.X, mp.Y);

					for (int i = 0; i < Length0; i++)
					{
						MidPort m = Owner.myObjectList.GPanel.myMidPortList.GetPoint(MidPortIndex, i);

						float dx0 = p[2 + i * 3 + 4].X - p[2 + i * 3 - 2].X;
						float dy0 = p[2 + i * 3 + 4].Y - p[2 + i * 3 - 2].Y;
						dx0 /= 7.0f;
						dy0 /= 7.0f;


						if (C_Rol == 0)
						{
							dx0 = 0.0f;
							dy0 = 0.0f;
						}

						PointF p_left = new PointF(m.X - dx0, m.Y - dy0);
						PointF p_right = new PointF(m.X + dx0, m.Y + dy0);

						p[2 + i * 3] = p_left;
						p[2 + i * 3 + 2] = p_right;
					}
					if (C_Rol != 0)
					{
						g.DrawBeziers(LineIndexPen, p);
					}
					else
					{
						g.DrawLines(LineIndexPen, p);
					}
			}
		}

		/// <summary>
		/// Draws the hover highlight. Bus ports get only a yellow frame; other ports get a coloured
		/// dot and a labelled bubble pointing away from the module along DirType.
		/// </summary>
		public void DrawHighLight(Graphics g)
		{
			if (ClientType == "CLIENT" && Owner.PackOwner != null) return;
			if (Owner.ImageName=="mbb") return; //质块不显示接口名称
			float sx = Owner.SX + Owner.Width / 2f;
			float sy = Owner.SY + Owner.Height / 2f;
			Brush ForeBrush = null;
			Pen ForeColor = Pens.White;
			if(isBus)
			{
				if(ClientType=="CLIENT")
					ForeBrush = Brushes.LightBlue;
				else
					ForeBrush = Brushes.LightCyan;

				// GetArea is called for each coordinate but returns the same size each time, so
				// the frame matches the body Draw3 fills.
				g.DrawRectangle(HighLightPortPen, sx+X-GetArea().Width/2,sy+Y-GetArea().Height/2, GetArea().Width, GetArea().Height);
			}
			else
			{
				ForeColor = Pens.White;
				Brush PColor = Brushes.White;

				if (SystemData.isBlack)
				{
					ForeColor = Pens.White;
					PColor = Brushes.DarkGray;
				}
				else
				{
					ForeColor = Pens.White;
					PColor = Brushes.DimGray;
				}

				if (FuncName == ",VCC,")
				{
					ForeBrush = rHighLightPortBrush;
					PColor = Brushes.Red;
				}
				else if (FuncName == ",VCC3.3V,")
				{
					ForeBrush = rHighLightPortBrush;
					PColor = Brushes.Orange;
				}
				else if (FuncName == ",VCC6V-9V,")
				{
					ForeBrush = rHighLightPortBrush;
					PColor = Brushes.Firebrick;
				}
				else if (FuncName == ",GND,")
				{
					ForeBrush = bHighLightPortBrush;
					PColor = BlackBrush;
				}
				else if (ClientType == "CLIENT")
				{
					ForeBrush = cHighLightPortBrush;
				}
				else
				{
					ForeBrush = mHighLightPortBrush;
				}
				g.FillEllipse(ForeBrush,sx+X-PortR,sy+Y-PortR,Port2R,Port2R);
				string PortName=null;
				// TempName overrides Name when set, and the function list is appended in
				// parentheses: Name "A" with ",GND," shows "A (,GND,)".
				if (TempName == null)
				{
					PortName = Name + " (" + FuncName + ")";
				}
				else
				{
					PortName = TempName + " (" + FuncName + ")";
				}

				// A client RxD or TxD port is labelled with the opposite name alone, which drops
				// the name and the function list.
				if (ClientType == "CLIENT")
				{
					if (FuncName == ",RxD,") PortName = "TxD";
					if (FuncName == ",TxD,") PortName = "RxD";
				}

				// A linked port adds a second line of the form "owner name:port name".
				if(TargetPort!=null)
				{
					PortName = PortName + "\n" + TargetPort.Owner.Name + ":" + TargetPort.Name;
				}

				// The measured text size sets the bubble size, so two-line labels get a taller
				// bubble.
				SizeF gStringSize = g.MeasureString(PortName, f);

				int Xl=(int)(sx + X);
				int Yl=(int)(sy + Y);

				int X0=0;
				int Y0=0;
				Point[] point=null;

				// Facing right, the tip is 5 pixels from the port and the box starts 20 pixels
				// out. A port at (100,50) with 80 by 20 text gives tip (105,50), a box from x 120
				// to 200 and y 40 to 60, and text at (120,41); facing left mirrors this.
				if (DirType == E_DirType.RIGHT)
				{
					point = new Point[5];
					point[0] = new Point(Xl + 5,Yl);
					point[1] = new Point(Xl + 20, Yl - (int)gStringSize.Height / 2);
					point[2] = new Point(Xl + 20 + (int)gStringSize.Width, Yl - (int)gStringSize.Height / 2);
					point[3] = new Point(Xl + 20 + (int)gStringSize.Width, Yl + (int)gStringSize.Height / 2);
					point[4] = new Point(Xl + 20, Yl + (int)gStringSize.Height / 2);
					X0 = Xl + 20;
					Y0 = Yl - (int)gStringSize.Height / 2 + 1;
				}
				else if (DirType == E_DirType.LEFT)
				{
					point = new Point[5];
					point[0] = new Point(Xl - 5, Yl);
					point[1] = new Point(Xl - 20, Yl - (int)gStringSize.Height / 2);
					point[2] = new Point(Xl - 20 - (int)gStringSize.Width, Yl - (int)gStringSize.Height / 2);
					point[3] = new Point(Xl - 20 - (int)gStringSize.Width, Yl + (int)gStringSize.Height / 2);
					point[4] = new Point(Xl - 20, Yl + (int)gStringSize.Height / 2);
					X0 = Xl - (int)gStringSize.Width - 20;
					Y0 = Yl - (int)gStringSize.Height / 2 + 1;
				}
				else if (DirType == E_DirType.UP)
				{
					// Up and down use seven points with a tip 22 pixels wide, and the box is
					// centred horizontally over the port. NONE falls through to the downward
					// shape.
					point = new Point[7];
					point[0] = new Point(Xl,Yl - 5 );
					point[1] = new Point(Xl - 11, Yl - 20);
					point[2] = new Point(Xl - (int)gStringSize.Width / 2, Yl - 20 );
					point[3] = new Point(Xl - (int)gStringSize.Width / 2, Yl - 20 - (int)gStringSize.Height );
					point[4] = new Point(Xl + (int)gStringSize.Width / 2, Yl - 20 - (int)gStringSize.Height );
					point[5] = new Point(Xl + (int)gStringSize.Width / 2, Yl - 20 );
					point[6] = new Point(Xl + 11, Yl - 20 );
					X0 = Xl - (int)gStringSize.Width / 2;
					Y0 = Yl - 20 - (int)gStringSize.Height ;
				}
				else
				{
					//DOWN
					point = new Point[7];
					point[0] = new Point(Xl,Yl + 5 );
					point[1] = new Point(Xl - 11, Yl + 20);
					point[2] = new Point(Xl - (int)gStringSize.Width / 2, Yl + 20 );
					point[3] = new Point(Xl - (int)gStringSize.Width / 2, Yl + 20 + (int)gStringSize.Height );
					point[4] = new Point(Xl + (int)gStringSize.Width / 2, Yl + 20 + (int)gStringSize.Height );
					point[5] = new Point(Xl + (int)gStringSize.Width / 2, Yl + 20 );
					point[6] = new Point(Xl + 11, Yl + 20 );
					X0 = Xl - (int)gStringSize.Width / 2;
					Y0 = Yl + 20 ;
				}

				// A tension of 0.1 keeps the closed curve close to the polygon and only slightly
				// rounds its corners.
				g.FillClosedCurve(PColor, point, FillMode.Winding, 0.1f);
				g.DrawClosedCurve(ForeColor, point, 0.1f, FillMode.Winding);
				g.DrawString(PortName, f, Brushes.White, X0, Y0);
			}
		}


		/// <summary>
		/// A ring of radius PortR around the port centre, for bus ports as well.
		/// </summary>
		public void DrawSelect(Graphics g)
		{
			float sx = Owner.MidX+X;
			float sy = Owner.MidY+Y;
			g.DrawEllipse(HighLightPortPen, sx - PortR, sy - PortR, Port2R, Port2R);
		}

		/// <summary>
		/// Mouse coordinates are made relative to the owner's centre. A normal port accepts 1 extra
		/// pixel around its square, so PortR 4 accepts offsets up to 5 from X and Y; a bus port
		/// accepts its GetArea rectangle.
		/// </summary>
		public bool isMouseInPort(int mX, int mY)
		{
			int a = mX - Owner.MidX;
			int b = mY - Owner.MidY;
			if(!isBus)
			{
				if (a >= X - PortR - 1.0f && a <= X + PortR + 1.0f && b >= Y - PortR - 1.0f && b <= Y + PortR + 1.0f)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				if (a >= X - GetArea().Width/2 && a <= X + GetArea().Width /2 && b >= Y - GetArea().Height/2 && b <= Y + GetArea().Height/2)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Moves p by Power pixels in the facing direction to make a Bezier handle; NONE returns p
		/// unchanged.
		/// </summary>
		public static PointF GetDirPoint(float Power, PointF p, E_DirType dir)
		{
			switch (dir)
			{
				case E_DirType.UP:
					return new PointF(p.X, p.Y - Power);
				case E_DirType.DOWN:
					return new PointF(p.X, p.Y + Power);
				case E_DirType.LEFT:
					return new PointF(p.X - Power, p.Y);
				case E_DirType.RIGHT:
					return new PointF(p.X + Power, p.Y);
				case E_DirType.NONE:
					return new PointF(p.X, p.Y);
			}
			// Any other enum value yields Point.Empty, which converts to a PointF at the origin.
			return Point.Empty;
		}

		/// <summary>
		/// The bus rectangle size before scaling is chosen by function list: POWER, MOTOR and SERVO
		/// are 15 by 17, IO3 21 by 17, others 25 by 17 wide by high when facing up or down. Width
		/// and height swap for left and right, and NONE returns an empty size.
		/// </summary>
		Size GetArea()
		{
			Size size=Size.Empty;
			if(FuncName==",POWER,")
			{
				switch(DirType)
				{
					case E_DirType.UP:
						size=new Size(POWER_ZWireW,POWER_ZWireH);
						break;
					case E_DirType.DOWN:
						size=new Size(POWER_ZWireW,POWER_ZWireH);
						break;
					case E_DirType.LEFT:
						size=new Size(POWER_ZWireH,POWER_ZWireW);
						break;
					case E_DirType.RIGHT:
						size=new Size(POWER_ZWireH,POWER_ZWireW);
						break;
					default:return Size.Empty;
				}
			}
			else if (FuncName == ",MOTOR," || FuncName == ",SERVO,")
			{
				switch (DirType)
				{
					case E_DirType.UP:
						size = new Size(MOTOR_ZWireW, MOTOR_ZWireH);
						break;
					case E_DirType.DOWN:
						size = new Size(MOTOR_ZWireW, MOTOR_ZWireH);
						break;
					case E_DirType.LEFT:
						size = new Size(MOTOR_ZWireH, MOTOR_ZWireW);
						break;
					case E_DirType.RIGHT:
						size = new Size(MOTOR_ZWireH, MOTOR_ZWireW);
						break;
					default: return Size.Empty;
				}
			}
			else if (FuncName == ",IO3,")
			{
				switch (DirType)
				{
					case E_DirType.UP:
						size = new Size(IO3_ZWireW, IO3_ZWireH);
						break;
					case E_DirType.DOWN:
						size = new Size(IO3_ZWireW, IO3_ZWireH);
						break;
					case E_DirType.LEFT:
						size = new Size(IO3_ZWireH, IO3_ZWireW);
						break;
					case E_DirType.RIGHT:
						size = new Size(IO3_ZWireH, IO3_ZWireW);
						break;
					default: return Size.Empty;
				}
			}
			else
			{
				int temp=DATA_ZWireW;
				int temp2 = DATA_ZWireH;
				
				if(Style=="IO6")
				{
				}
				else if(Style=="IO3")
				{
					// Integer arithmetic: 25*7/10 is 17 and 17*5/3 is 28, so an IO3-style data
					// port facing up is 17 by 28.
					temp=temp*7/10;
					temp2=temp2*5/3;
				}
				else
				{
				}

				switch(DirType)
				{
					case E_DirType.UP:
						size=new Size(temp,temp2);
						break;
					case E_DirType.DOWN:
						size=new Size(temp,temp2);
						break;
					case E_DirType.LEFT:
						size=new Size(temp2,temp);
						break;
					case E_DirType.RIGHT:
						size=new Size(temp2,temp);
						break;
					default:return Size.Empty;
				}
			}
			// The scaled size is truncated: CScale 1.5 turns 15 by 17 into 22 by 25.
			return new Size((int)(size.Width * Owner.CScale), (int)(size.Height * Owner.CScale));
		}

		/// <summary>
		/// Same choice of sizes as GetArea but 4 pixels smaller in each dimension before scaling;
		/// Draw3 centres it inside GetArea.
		/// </summary>
		Size GetArea0()
		{
			Size size=Size.Empty;
			if(FuncName==",POWER,")
			{
				switch(DirType)
				{
					case E_DirType.UP:
						size=new Size(POWER_ZWireW-4,POWER_ZWireH-4);
						break;
					case E_DirType.DOWN:
						size=new Size(POWER_ZWireW-4,POWER_ZWireH-4);
						break;
					case E_DirType.LEFT:
						size=new Size(POWER_ZWireH-4,POWER_ZWireW-4);
						break;
					case E_DirType.RIGHT:
						size=new Size(POWER_ZWireH-4,POWER_ZWireW-4);
						break;
					default:return Size.Empty;
				}
			}
			else if (FuncName == ",MOTOR," || FuncName == ",SERVO,")
			{
				switch (DirType)
				{
					case E_DirType.UP:
						size = new Size(MOTOR_ZWireW - 4, MOTOR_ZWireH - 4);
						break;
					case E_DirType.DOWN:
						size = new Size(MOTOR_ZWireW - 4, MOTOR_ZWireH - 4);
						break;
					case E_DirType.LEFT:
						size = new Size(MOTOR_ZWireH - 4, MOTOR_ZWireW - 4);
						break;
					case E_DirType.RIGHT:
						size = new Size(MOTOR_ZWireH - 4, MOTOR_ZWireW - 4);
						break;
					default: return Size.Empty;
				}
			}
			else if (FuncName == ",IO3,")
			{
				switch (DirType)
				{
					case E_DirType.UP:
						size = new Size(IO3_ZWireW - 4, IO3_ZWireH - 4);
						break;
					case E_DirType.DOWN:
						size = new Size(IO3_ZWireW - 4, IO3_ZWireH - 4);
						break;
					case E_DirType.LEFT:
						size = new Size(IO3_ZWireH - 4, IO3_ZWireW - 4);
						break;
					case E_DirType.RIGHT:
						size = new Size(IO3_ZWireH - 4, IO3_ZWireW - 4);
						break;
					default: return Size.Empty;
				}
			}
			else
			{
				int temp=DATA_ZWireW;
				int temp2 = DATA_ZWireH;
				
				if(Style=="IO6")
				{
				}
				else if(Style=="IO3")
				{
					temp=temp*7/10;
					temp2=temp2*5/3;
				}
				else
				{
				}

				switch(DirType)
				{
					case E_DirType.UP:
						size=new Size(temp-4,temp2-4);
						break;
					case E_DirType.DOWN:
						size=new Size(temp-4,temp2-4);
						break;
					case E_DirType.LEFT:
						size=new Size(temp2-4,temp-4);
						break;
					case E_DirType.RIGHT:
						size=new Size(temp2-4,temp-4);
						break;
					default:return Size.Empty;
				}
			}
			return new Size((int)(size.Width * Owner.CScale),(int)(size.Height * Owner.CScale));
		}

	    /// <summary>
	    /// Shared drawing resources filled by Init; every draw method reads them, and Draw2 changes
	    /// PortPreLinkPen's colour, LineIndexPen's colour is changed by DrawLineIndex.
	    /// </summary>
	    private static SolidBrush BackBlockBrush;
		private static Pen BackLinePenOn1;
		private static Pen BackLinePenOn;
		private static Pen ForLinePenOn;

		private static Pen INTERFACEBackLinePen;
		private static Pen IPortPreLinkPen;
		private static Pen PortPreLinkPen;

		private static Pen HighLightPortPen;

		private static Brush bHighLightPortBrush;
		private static Brush rHighLightPortBrush;
		private static Brush cHighLightPortBrush;
		private static Brush mHighLightPortBrush;

		private static Font f;

		private static Brush BlackBrush;

		private static Pen LineIndexPen;
		private static Pen ADBluePen;
        static Random R;
	}
}
