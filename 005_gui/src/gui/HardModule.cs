/*
 * Represents one hardware module placed on the editing canvas. The constructor reads a module file
 * through GUIcoder.LoadModule and builds the module's pins, simulation objects and pens;
 * SetUserValue then gives it a name, position, angle and mirror state. Pin positions are stored as
 * offsets from the module centre, so Rol, Swap and the scale handler rewrite those offsets and
 * recentre SX/SY on a saved centre. Drawing is split into passes (Draw1, Draw2, Draw3, DrawSim),
 * and each pass skips hidden pack members and modules still counting down isNewTick. The mouse
 * handlers offer input to simulation objects first, then handle pin linking and dragging.
 */
namespace n_HardModule {
	using System.Drawing;
	using System;
	using System.Drawing.Drawing2D;
	using System.Collections.Generic;
	
	using System.Windows.Forms;
	
	using n_SimulateObj;
	
	using n_GUIcoder;
	using n_Shape;
	using n_UserModule;
	using n_MyObject;
	using n_MyFileObject;
	using n_Sprite;
	
	using n_Debug;
	using n_HModCommon;
	using n_MyFileObjectPanel;
	using n_RA;
	using n_SG;
	using n_MainSystemData;
	using n_ImagePanel;
	using n_Common;
	using n_GUIset;
	using n_GroupList;
	
	
	
	public partial class HardModule : MyFileObject {
		/// <summary>
		/// Global display scale shared by all modules. Each instance copies it into CScale when
		/// built and again in MyScaleChanged, except that circuit elements get CScale 1 at
		/// construction.
		/// </summary>
		public static float Scale=0.5f;
		
		/// <summary>
		/// The constructor sets these to the fraction lost when an odd size is halved by integer
		/// division: Width 51 gives 25.5-25 = 0.5, and an even Width gives 0.
		/// </summary>
		public float tmyX;
		public float tmyY;
		
		/// <summary>
		/// Pins described by the module file, with X/Y kept as offsets from the module centre;
		/// MouseDown1 tests them and uses MidX+X, MidY+Y as absolute positions.
		/// </summary>
		public Port[] PORTList;
		/// <summary>
		/// Second pin set, built with its SubPortConfig and the true flag. MouseDown1 links these
		/// under stricter rules than PORTList.
		/// </summary>
		public Port[] ZWireList;
		
		/// <summary>
		/// Unscaled module size, taken from the file's declared size or else from SourceImage.
		/// Width and Height are these times CScale, swapped at 90 and 270 degrees.
		/// </summary>
		public int SourceWidth;
		public int SourceHeight;
		public Image SourceImage;
		public string UserName;
		
		public string ImageList;
		public string DriverFilePath;
		/// <summary>
		/// Backtick-separated text from the module file. It is split into ConfigList, which GetPort
		/// passes to HModCommon.GetName when a direct name lookup fails.
		/// </summary>
		string Config;
		public string[] ConfigList;
		
		/// <summary>
		/// Chosen by theme in the constructor. The dotted pre-link pen draws candidate interface
		/// links in Draw2.
		/// </summary>
		Pen InterfacePreLinkPen;
		Pen InterfaceLinkPen;
		SolidBrush SelectModulebackBrush;
		SolidBrush MouseOnModulebackBrush;
		
		/// <summary>
		/// Set by LoadModule. isYuanJian is also forced true for circuit elements.
		/// </summary>
		public bool isClientModule;
		public bool isClientControlPad;
		public bool isVHRemoModule;//必定是控制模块
		public bool isYuanJian;//必定是控制模块
		
		/// <summary>
		/// A non-null PackOwner marks the module as part of a pack: Remove calls UnPack, MouseDown1
		/// skips most of its pins, and PackModuleMove shifts packed modules together.
		/// </summary>
		public string PackOwner;
		public bool PackOpenMPort;
		public bool PackHid;
		
		
		/// <summary>
		/// Derived from the first character of EXMes in the constructor; isCircuit is true when
		/// either isAnalog or isDigital is true.
		/// </summary>
		public bool isCircuit;
		public bool isAnalog;
		public bool isDigital;
		public bool isBitmap;
		
		/// <summary>
		/// When set on a module that is not a control module, Draw1 switches its labels to blue.
		/// </summary>
		public bool IO_Base;
		/// <summary>
		/// 32 fixed slots filled from the lines of tMode; unused slots stay null, and every loop
		/// over the list skips nulls.
		/// </summary>
		public SimulateObj[] SimList;
		/// <summary>
		/// Initial DataList values, applied by ResetSim after it drops the first character.
		/// </summary>
		string InitDataList;
		
		public float CScale;
		
		/// <summary>
		/// Mirror state toggled by Swap. Drawing flips the image by using a negative width, and
		/// GetRealPoint negates x to undo it.
		/// </summary>
		public bool SwapPort;
		/// <summary>
		/// Filled only for circuit elements, from Elm.GetCC_Type(ImageName).
		/// </summary>
		public Elm.E_CC_Type CC_Type;
		public int CC_ID;
		public bool isCC_Error;
		public static bool ShowBigImage;
		/// <summary>
		/// Created in Init, so Init must run before Draw1 outlines a selected module.
		/// </summary>
		static Pen 组件高亮边框_Pen2;
		string temp_ModuleFilePath;
		/// <summary>
		/// Set in MouseDown1 when the press hits a pin or interface port; MouseMove1 then keeps the
		/// module from being dragged.
		/// </summary>
		bool PressPort;
		
		/// <summary>
		/// Static multicast hook. Each constructor adds its own MyScaleChanged, so invoking it
		/// after changing Scale resizes every module.
		/// </summary>
		unsafe public delegate void D_ScaleChanged();
		public static D_ScaleChanged ScaleChanged;
		
		/// <summary>
		/// Static setup for element drawing, the highlight pen and simulation objects; it must be
		/// called once before any module is drawn.
		/// </summary>
		unsafe public static void Init(){
			Elm.Init();
			组件高亮边框_Pen2=new Pen(Color.OrangeRed,3);
			n_SimulateObj.SimulateObj.Init();
		}
		
		
		/// <summary>
		/// Centre saved before Width and Height change. SetAngle and Rol rebuild SX/SY from it so
		/// the module turns or rescales in place.
		/// </summary>
		int Lastmidx;
		int Lastmidy;
		/// <summary>
		/// Module corner at the moment of the press. MouseMove1 adds the total mouse offset from
		/// Last_mX/Last_mY to it.
		/// </summary>
		int Start_mX=0;
		int Start_mY=0;
		/// <summary>
		/// Loads the module file and builds all derived state. SetUserValue must follow to set the
		/// name, position and angle and to create VPanel.
		/// </summary>
		unsafe public HardModule(string ModuleFilePath){//打开文件
			ScaleChanged+=new D_ScaleChanged(MyScaleChanged);
			CScale=Scale;
			temp_ModuleFilePath=ModuleFilePath;
			int PortCount=0;
			int ZWireCount=0;
			BasePort[] BasePortList=null;
			BasePort[] ZWireBasePortList=null;
			
			Size tSourceSize=Size.Empty;
			SourceImage=null;
			string tMode=null;
			
			
			
			
			PackHid=false;
			string OLDImageList=null;
			UserName=null;
			ImageList=null;
			DriverFilePath=null;
			Config=null;
			
			MesFilePath=null;
			EXMes=null;
			
			isCircuit=false;
			isAnalog=false;
			isDigital=false;
			isBitmap=false;
			
			IO_Base=false;
			
			SwapPort=false;
			
			s_t_Angle=false;
			
			PackOwner=null;
			PackOpenMPort=false;
			
			
			InitDataList=null;
			
			
			// LoadModule fills pin descriptions, image, names, size, simulation modes (tMode) and
			// type flags. The values reset above are defaults it may overwrite.
			GUIcoder.LoadModule(ModuleFilePath, ref BasePortList, ref ZWireBasePortList, 
				ref PortCount, ref ZWireCount, 
				ref ImageName, ref OLDImageList, ref SourceImage, ref UserName, ref ChipType, ref ImageList, 
				ref DriverFilePath,ref Config,  ref MesFilePath, ref EXMes, ref tSourceSize, 
				ref InitDataList, ref tMode,
				
				
				ref isControlModule,ref isClientModule,ref isClientControlPad,ref isClientChannel,ref isVHRemoModule,
				ref isYuanJian,ref CanSwap,ref Version);
			
			// The first character of EXMes selects the circuit kind: '0' analog, '1' digital, '2'
			// bitmap (also counted as analog). Any other character leaves isCircuit false.
			if(EXMes!=null && EXMes.Length>=1){
				if(EXMes[0]=='0'){
					isAnalog=true;
				}
				if(EXMes[0]=='1'){
					isDigital=true;
				}
				if(EXMes[0]=='2'){
					isBitmap=true;
					isAnalog=true;
				}
				isCircuit=(isAnalog || isDigital);	
			
			}
			
			
			// Circuit elements are drawn at a fixed scale of 1 instead of the global Scale. They
			// also get 6-pixel padding, can float and swap, and take their CC type from the image
			// name.
			if(isCircuit){
				isYuanJian=true;
				
				CanFloat=true;
				
				CanSwap=true;
				if(isCircuit)CScale=1;
				ExXPadding=6;
				ExYLPadding=6;
				ExYHPadding=6;
				
				CC_Type=Elm.GetCC_Type(ImageName);
			}
		
			
			if(Config!=null && Config!=""){
				ConfigList=Config.Split('`');
			}
			
			// An explicit size from the file takes precedence; without one, SourceImage supplies
			// the size and must therefore be non-null.
			if(tSourceSize!=Size.Empty){
				SourceWidth=tSourceSize.Width;
				SourceHeight=tSourceSize.Height;
			}else{
				SourceWidth=SourceImage.Width;
				SourceHeight=SourceImage.Height;
			}
			// The displayed size is the source size times CScale: a 200x80 source at Scale 0.5
			// gives 100x40.
			Width=(int)(SourceWidth*CScale);
			Height=(int)(SourceHeight*CScale);
			
			SimList=new SimulateObj[32];
			
			// Each newline-separated line of tMode becomes a SimulateObj that knows its own line
			// index.
			if(tMode!=null){
				string[] SimListStr=tMode.Split('\n');
				for(int i=0;i<SimListStr.Length;i++){
					SimList[i]=new SimulateObj(this, i);
					SimList[i].SetValue(SimListStr[i]);
				}
			}
			
			
			tmyX=(float)Width/2-Width/2;
			tmyY=(float)Height/2-Height/2;
			
			PORTList=new Port[PortCount];
			for(int i=0;i<PortCount;i++){
				float tX=BasePortList[i].X;
				float tY=BasePortList[i].Y;
				// Circuit pins are snapped at their absolute position (MidX+X) through
				// Common.GetCrossValue and then turned back into a centre offset, so they land on
				// the grid.
				if(isCircuit){
					tX=Common.GetCrossValue(tX+MidX)-MidX;
					tY=Common.GetCrossValue(tY+MidY)-MidY;
				}
				PORTList[i]=new Port(this, i, BasePortList[i].Name,  BasePortList[i].FuncType,
				                     BasePortList[i].FuncName, 
				                     BasePortList[i].Style, null,
				                     BasePortList[i].DirType, tX, tY, false, BasePortList[i].ExtValue);
			}
			
			
			//-------------------------------------------------------
			ZWireList=new Port[ZWireCount];
			// ZWire pins keep the offsets from the file without snapping.
			for(int i=0;i<ZWireCount;i++){
				ZWireList[i]=new Port(this, i, ZWireBasePortList[i].Name,  ZWireBasePortList[i].FuncType,
				                      ZWireBasePortList[i].FuncName, 
				                      ZWireBasePortList[i].Style, ZWireBasePortList[i].SubPortConfig,
				                      ZWireBasePortList[i].DirType, ZWireBasePortList[i].X,
				                      ZWireBasePortList[i].Y, true, ZWireBasePortList[i].ExtValue);
			}
		
			// Same-name pairing runs on the file order of PORTList, before positions are reset.
			DealSamePort();
			//-------------------------------------------------------
			ResetPortList();
			
			
			// The pens follow the dark theme flag.
			if(SystemData.isBlack){
				InterfacePreLinkPen=new Pen(Color.LightGreen, 3);
				InterfacePreLinkPen.DashStyle=DashStyle.Dot;
				InterfaceLinkPen=new Pen(Color.Orange, 3);
			}else{
				InterfacePreLinkPen=new Pen(Color.ForestGreen, 3);
				InterfacePreLinkPen.DashStyle=DashStyle.Dot;
				InterfaceLinkPen=new Pen(Color.OrangeRed, 3);
			}
			MouseOnModulebackBrush=new SolidBrush(Color.FromArgb(90, Color.White));
			SelectModulebackBrush=new SolidBrush(Color.FromArgb(80, Color.Red));
			// These image names may float even when they are not circuit elements.
			if(ImageName=="mbb" || ImageName=="SYS_iport" || ImageName=="SYS_NOHIT")CanFloat=true;
		}
		
		/// <summary>
		/// Re-applies the global Scale. The centre is saved before the size changes, interface
		/// locations and pins are reset, and SetAngle rebuilds the rotated size and pin layout for
		/// the current Angle and recentres on the saved centre.
		/// </summary>
		public void MyScaleChanged(){
			CScale=Scale;
			Lastmidx=MidX;
			Lastmidy=MidY;
			ResetInterfaceLocation();
			Width=(int)(SourceWidth*Scale);
			Height=(int)(SourceHeight*Scale);
			ResetPortList();
			SetAngle(Angle);
		}
		
		
		/// <summary>
		/// Calls ResetLocation on every pin in both lists; used after construction and after a
		/// scale change.
		/// </summary>
		void ResetPortList(){
			for(int i=0;i<PORTList.Length;i++){
				PORTList[i].ResetLocation();
			}
			for(int i=0;i<ZWireList.Length;i++){
				ZWireList[i].ResetLocation();
			}
		}
		
		/// <summary>
		/// For each pin, the first later pin with the same name becomes its SamePort, unless the
		/// pin is a power, ground, reset, AREF or unused pin. For example, two pins named A0 at
		/// indexes 3 and 7 give PORTList[3].SamePort = PORTList[7]. A warning is logged when either
		/// pin of a pair is not in numeric-index form. SYS_iport modules skip pairing entirely.
		/// </summary>
		void DealSamePort(){
			if(ImageName=="SYS_iport")return;
			for(int i=0;i<PORTList.Length;i++){
				for(int j=i+1;j<PORTList.Length;j++){
					if(PORTList[i].Name==PORTList[j].Name){
						if(PORTList[i].FuncName!=",VCC6V-9V," 
						   && PORTList[i].FuncName!=",VCC3.3V,"
						   && PORTList[i].FuncName!=",VCC,"
						   && PORTList[i].FuncName!=",UNUSED,"
						   && PORTList[i].FuncName!=",AREF,"
						   && PORTList[i].FuncName!=",GND,"
						   && PORTList[i].FuncName!=",RESET,"){
							PORTList[i].SamePort=PORTList[j];
							if(!PORTList[i].isNumIdxPort() || !PORTList[j].isNumIdxPort()){
								Warning.BUG("发现同名针脚且未设置为数字模式, 建议反馈给calneno官方改正: "
								            +i+","+j+": "+Name+"."+PORTList[i].Name+"("+PORTList[i].ExtValue+") "+temp_ModuleFilePath);
							}
							
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Clears the error flag and every DataList entry, loads the initial values, then resets
		/// each simulation object. InitDataList loses its first character and is split on commas;
		/// each entry is decimal or 0x-prefixed hex, so ':5,0x1F' gives DataList[0]=5 and
		/// DataList[1]=31.
		/// </summary>
		public void ResetSim(){
			isCC_Error=false;
			for(int j=0;j<DataList.Length;j++)DataList[j]=0;
			
			if(InitDataList!=null){
				string ttvStr=InitDataList.Remove(0, 1);
				string[] ttvStr1=ttvStr.Split(',');
				for(int j=0;j<ttvStr1.Length;j++){
					if(ttvStr1[j].StartsWith("0x")){
						DataList[j]=int.Parse(ttvStr1[j].Remove(0, 2), System.Globalization.NumberStyles.HexNumber);
					}else{
						DataList[j]=int.Parse(ttvStr1[j]);
					}
				}
			}
			
			
			
			
			for(int j=0;j<SimList.Length;j++){
				if(SimList[j]!=null)SimList[j].Reset();
			}
			
			
		}
		/// <summary>
		/// Closes each simulation object; ResetSim prepares them again for the next run.
		/// </summary>
		public void StopSim(){
			for(int j=0;j<SimList.Length;j++){
				if(SimList[j]!=null){
					SimList[j].Close();
				}
			}
		}
		
		//------------------------------------------------------------------------------------
		public void Swap(){
			// Mirrors PORTList along the axis that is horizontal on screen for the current Angle.
			// At 0 or 180, X is negated and LEFT/RIGHT swap, so a pin at X=12 facing RIGHT becomes
			// X=-12 facing LEFT. At 90 or 270, Y is negated and UP/DOWN swap. ZWireList is not
			// mirrored.
			SwapPort=!SwapPort;
			for(int i=0;i<PORTList.Length;i++){//左右交换针脚
				switch(Angle){
				case 0:
				case 180:
					PORTList[i].X=-PORTList[i].X;
					switch(PORTList[i].DirType){
					case E_DirType.RIGHT:
						PORTList[i].DirType=E_DirType.LEFT;
						break;
					case E_DirType.LEFT:
						PORTList[i].DirType=E_DirType.RIGHT;
						break;
					}
					break;
				case 90:
				case 270:
					PORTList[i].Y=-PORTList[i].Y;
					switch(PORTList[i].DirType){
					case E_DirType.UP:
						PORTList[i].DirType=E_DirType.DOWN;
						break;
					case E_DirType.DOWN:
						PORTList[i].DirType=E_DirType.UP;
						break;
					}
					break;
				}
				
			}
		}
		
		
		/// <summary>
		/// Detaches the module before CommonRemove. In order: the pack is undone if this module
		/// belongs to one, the module leaves the simulation panel, and its own pins free their
		/// mid-port entries.
		/// </summary>
		public override void Remove(){
			if(PackOwner!=null)G.CGPanel.UnPack();
			
			G.SimBox.SPanel.Remove(this);
			for(int i=0;i<PORTList.Length;i++){
				if(PORTList[i].MidPortIndex!=-1){
					G.CGPanel.myMidPortList.Delete(PORTList[i].MidPortIndex);
					PORTList[i].MidPortIndex=-1;
				}
			}
			for(int i=0;i<ZWireList.Length;i++){
				if(ZWireList[i].MidPortIndex!=-1){
					G.CGPanel.myMidPortList.Delete(ZWireList[i].MidPortIndex);
					ZWireList[i].MidPortIndex=-1;
				}
			}
			foreach(MyObject mo in myObjectList){
				if(!(mo is HardModule))continue;
				HardModule pm=(HardModule)mo;
				for(int i=0;i<pm.PORTList.Length;i++){
					// Any pin of another module that targets one of this module's pins, or this
					// module itself, is unlinked and its mid-port entry freed, so no link is left
					// pointing at the removed module.
					if((pm.PORTList[i].TargetPort!=null && pm.PORTList[i].TargetPort.Owner==this)
					   || pm.PORTList[i].TargetModule==this){
						pm.PORTList[i].TargetPort=null;
						pm.PORTList[i].TargetModule=null;
						if(pm.PORTList[i].MidPortIndex!=-1){
							G.CGPanel.myMidPortList.Delete(pm.PORTList[i].MidPortIndex);
							pm.PORTList[i].MidPortIndex=-1;
						}
					}
				}
				for(int i=0;i<pm.ZWireList.Length;i++){
					if((pm.ZWireList[i].TargetPort!=null && pm.ZWireList[i].TargetPort.Owner==this)
					   || pm.ZWireList[i].TargetModule==this){
						pm.ZWireList[i].TargetPort=null;
						pm.ZWireList[i].TargetModule=null;
						
						
						if(pm.ZWireList[i].MidPortIndex!=-1){
							G.CGPanel.myMidPortList.Delete(pm.ZWireList[i].MidPortIndex);
							pm.ZWireList[i].MidPortIndex=-1;
						}
					}
				}
			}
			
			
			CommonRemove();
		}
		
		//--------------------------------------------
		unsafe public override bool MouseIsInEX(int mX, int mY){
			return false;
		}
		
		/// <summary>
		/// Links each link-interface slot (IPortList index offset by InterfaceList.Length) to a
		/// matching interface on another module. A slot that has a stored name but no target IPort
		/// is cleared and searched again; slots already linked are skipped. The loop runs only
		/// while ImagePanel.Flash is true.
		/// </summary>
		public void AutoConnectInterface(){
			for(int i=0;ImagePanel.Flash && i<LinkInterfaceList.Length;i++){
				if(LinkInterfaceList[i][0]!=""){
					if(IPortList[InterfaceList.Length+i].TargetIPort==null){
						LinkInterfaceList[i][0]="";
					}else {
						continue;//已经连接好了
					}
				}
				
				
				// Matching compares only the part after the first '_', so
				// 'linkinterface_RFreceive' yields 'RFreceive'.
				string vStr=LinkInterfaceList[i][1].Split('_')[1];
				int toPossibility=0;
				string toPossName=null;
				int toPossIndex=0;
				MyFileObject toPossMod=null;
				
				if(!myObjectList.isModuleLib){
					foreach(MyObject mod in myObjectList){
						if(!(mod is MyFileObject))continue;
						if(mod==this)continue;
						MyFileObject fmod=(MyFileObject)mod;
						for(int j=0;j<fmod.InterfaceList.Length;j++){
							if(vStr==(fmod.InterfaceList[j][1].Split('_')[1])){
								toPossibility++;
								toPossName=fmod.Name+"."+fmod.InterfaceList[j][2];
								toPossMod=fmod;
								toPossIndex=j;
								
							}
						}
					}
				}
				
				
				// A link is made only when exactly one candidate matched; with zero or several
				// matches the slot stays empty.
				if(toPossibility==1){
					LinkInterfaceList[i][0]=toPossName;
					IPortList[InterfaceList.Length+i].TargetIPort=toPossMod.IPortList[toPossIndex];
				}
			}
		}
		
		/// <summary>
		/// First drawing pass: labels, the body drawn in its rotated frame, the selection and hover
		/// outlines, pins, and then canvas-only text to the right of the module.
		/// </summary>
		unsafe public override void Draw1(Graphics g){
			if(PackHid)return;
			if(isNewTick!=0)return;
			
			
			Brush drawTextColor;
			Brush drawSW1Color;
			Brush drawSW1TextColor;
			if(SystemData.isBlack){
				drawTextColor=Brushes.White;
				drawSW1Color=Brushes.LightBlue;
				drawSW1TextColor=Brushes.White;
			}else{
				drawTextColor=Brushes.LightSlateGray;
				drawSW1Color=Brushes.CornflowerBlue;
				drawSW1TextColor=Brushes.Black;
			}
			
			// Base IO modules that are not control modules, and user-path modules, override the
			// theme colours.
			if(IO_Base && !isControlModule){
				drawTextColor=Brushes.Blue;
				drawSW1Color=Brushes.CornflowerBlue;
				drawSW1TextColor=Brushes.Blue;
			}
			
			if(isUserPathMod){
				drawTextColor=Brushes.Red;
				drawSW1Color=Brushes.CornflowerBlue;
			}
			
			
			
			System.String drawSW1Str=ChipType;
			
			// In the module library, the chip type and name are centred over the module and
			// stacked upward in 18-pixel rows, with an extra top row saying simulation is
			// unsupported when SimulateType is 0.
			if(myObjectList.isModuleLib){
				SizeF drawSW1Len=g.MeasureString(drawSW1Str, GUIset.ModuleSimNameFont);
				int drawX=(Width-(int)drawSW1Len.Width)/2;
				
				
				
				//--------------------------------------------
				SizeF drawStrLen=g.MeasureString(Name, GUIset.ModuleNameFont);
				int drawStrX=(Width-(int)drawStrLen.Width)/2;
				//---------------------------------------------
				if(SimulateType==0){//不支持仿真
					
					g.DrawString("暂不支持仿真", GUIset.ModuleSimNameFont, Brushes.OrangeRed, SX, SY-18);
					
					
					if(drawSW1Str!=""){
						g.DrawString(drawSW1Str, GUIset.ModuleSimNameFont, drawSW1Color, SX+drawX, SY-36);
						g.DrawString(Name, GUIset.ModuleNameFont, drawSW1TextColor, SX+drawStrX, SY-54);
					}else{
						g.DrawString(Name, GUIset.ModuleNameFont, drawSW1TextColor, SX+drawStrX, SY-36);
					}
				}else{
					if(drawSW1Str!=""){
						g.DrawString(drawSW1Str, GUIset.ModuleSimNameFont, drawSW1Color, SX+drawX, SY-18);
						g.DrawString(Name, GUIset.ModuleNameFont, drawSW1TextColor, SX+drawStrX, SY-36);
					}else{
						g.DrawString(Name, GUIset.ModuleNameFont, drawSW1TextColor, SX+drawStrX, SY-18);
					}
				}
			}else{
				// On the canvas, labels sit at the left edge above the module and appear when it
				// is hovered or when names are not hidden. A SYS_HIDE chip type shows only the
				// name.
				if(ImageName!="SYS_iport" && ImageName!="SYS_PADSHAP" && (isMouseOnBase || !G.CGPanel.HideName)){
					if(drawSW1Str!="" && drawSW1Str!="SYS_HIDE"){
						//--------------------------------------------
						g.DrawString(drawSW1Str, GUIset.ModuleSimNameFont, drawSW1Color, SX, SY-22);
						
						
						
						
						
						
						//--------------------------------------------
						g.DrawString(Name, GUIset.ModuleNameFont, drawTextColor, SX, SY-40);
						
					}else{
						if(ImageName!="mbb" && ImageName!="SYS_NULL")g.DrawString(Name, GUIset.ModuleNameFont, drawTextColor, SX, SY-22);
					}
					DrawDebug(g, SX, SY);
				}
			}
			
			
			

			
			int Width1=Width;
			int Height1=Height;
			int SX1= SX;
			int SY1= SY;
			
			// SG.Rotate turns the drawing around the centre, so the unrotated box is drawn, and at
			// 90 or 270 the screen Width and Height swap back. With a 200x80 source at scale 0.5
			// and Angle 90: Width=40, Height=100, so Width1=100, Height1=40, SX1=MidX-50,
			// SY1=MidY-20.
			if(Angle==90 || Angle==270){
				Width1=Height;
				Height1=Width;
				SX1=MidX-Height/2;
				SY1=MidY-Width/2;
			} 
			float F2W=Width1/2;
			float F2H=Height1/2;
			GraphicsState TheState;
			TheState=g.Save();
			
			
			SG.Rotate(MidX, MidY, Angle);
			
			
			if(ImageName=="SYS_PADSHAP"){
				
				Rectangle BOJ;
				// A mirrored shape is drawn from the right edge with a negative width.
				if(SwapPort){
					BOJ=new Rectangle(SX1+Width1, SY1, 0-Width1, Height1);
				}else{
					BOJ=new Rectangle(SX1, SY1, Width1, Height1);
				}
				GraphicsPath path1=Shape.CreateRoundedRectanglePath(BOJ);
				g.FillPath(Brushes.Gainsboro, path1);
				g.DrawPath(Pens.SlateGray, path1);
			}else if(isCircuit){
				Elm.DrawElm(this, g, SX1, SY1, Width1, Height1);
			}else{
				
			
			
				// Custom sprite modules show the sprite's first image fitted to the box by its
				// longer side, keeping the aspect and centring it. For example, 300x150 drawn into
				// a 100x60 box becomes 100x50, placed 5 pixels down.
				if(InitTargetSObject is Sprite){//自定义组件
					Sprite Ts=(Sprite)InitTargetSObject;
					if(Ts.ILength>0 && Ts.ImageList[0]!=null){
						Bitmap tvBMP=Ts.ImageList[0];
						int tmpWidth=tvBMP.Width;
						int tmpHeight=tvBMP.Height;
						if(tmpWidth>tmpHeight){
							tmpHeight=(tmpHeight*Width1)/tmpWidth;
							tmpWidth=Width1;
						}else{
							tmpWidth=(tmpWidth*Height1)/tmpHeight;
							tmpHeight=Height1;
						}
						
						
						
						g.DrawImage(tvBMP, SX1+(Width1-tmpWidth)/2, 
						            SY1+(Height1-tmpHeight)/2, tmpWidth,tmpHeight);
						
						GraphicsPath path1=Shape.CreateRoundedRectanglePath(new Rectangle(SX1, SY1, Width1,Height1));
						g.DrawPath(Pens.SlateGray, path1);
					}else{
						g.DrawImage(SourceImage, SX1, SY1, Width1,Height1);
					}
					
					
				}else{
					if(SwapPort){
						g.DrawImage(SourceImage, SX1+Width1, SY1, 0-Width1, Height1);
					}else{
						g.DrawImage(SourceImage, SX1, SY1, Width1,Height1);
					}
				}
				
			}
			
			// The outline marks selected modules, or pack members while MultEageShow is on. It is
			// drawn before the rotated state is restored.
			if((G.CGPanel.MultEageShow && PackOwner!=null)
			   || isSelect
			   ){
				if(SwapPort){
					g.DrawRectangle(组件高亮边框_Pen2, SX1+Width1, SY1, 0-Width1,Height1);
				}else{
					g.DrawRectangle(组件高亮边框_Pen2, SX1, SY1, Width1,Height1);
				}
			}
			g.Restore(TheState);
			
			
			
			
			// The hover outline appears only in edit mode on the canvas and is drawn in screen
			// coordinates.
			if(ImageName!="SYS_iport" && ImageName!="SYS_PADSHAP" && !myObjectList.isModuleLib && !G.SimulateMode){
				
				if(isMouseOnBase){
					
					int x1=SX-4;
					int y1=0-ExYHPadding+SY-4;
					int x2=Width-1+8;
					int y2=Height+ExYHPadding+ExYLPadding-1+8;
					g.DrawRectangle(GUIset.组件高亮边框_Pen1, SX, SY, Width,Height);
				}
			}
			
			
			
			for(int i=0;i<PORTList.Length;i++){
				PORTList[i].Draw1(g);
			}
			
			
			// The library view stops after the pins; variables and extra values are shown on the
			// canvas only.
			if(myObjectList.isModuleLib)return;
			
			
			
			
			int mShowY=SY;
			// Each variable is listed to the right of the module, 20 pixels apart. The label
			// column is chosen by GetLC(), and a fourth '_' field of the type string is appended
			// as a suffix. Circuit elements drop the 20-pixel gap.
			int varLength=VarList.Length;
			for(int i=0;i<varLength;i++){
				string thev1=VarList[i][GetLC()];
				string thev2=VarList[i][0];
				string[] thev3=VarList[i][1].Split('_');
				int tvxw=20;
				if(isCircuit){
					tvxw=0;
				}
				if(thev3.Length>=4){
					g.DrawString(thev1+": "+thev2+" "+thev3[3], GUIset.ModuleNameFont, drawSW1Color, SX+Width+tvxw, mShowY);
				}else{
					g.DrawString(thev1+": "+thev2, GUIset.ModuleNameFont, drawSW1Color, SX+Width+tvxw, mShowY);
				}
				
				mShowY+=20;
			}
			
			
			
			
			
			// A one-character key text is drawn further right than longer text. The interval shows
			// TickMesN divided by 1000 with two decimals, so 1500 gives 1.50.
			if(ImageName=="SYS_Keyboard" && ExtendValue!=""){
				
				if(KeyMes.Length==1){
					g.DrawString(KeyMes, GUIset.Font20, Brushes.DarkSlateGray, SX+27, SY+21);
				}else{
					g.DrawString(KeyMes, GUIset.Font20, Brushes.DarkSlateGray, SX+10, SY+21);
				}
				
				
				
				g.DrawString("监控按键值: "+KeyMes, GUIset.ExpFont, Brushes.OrangeRed, SX+Width+10, mShowY);
				mShowY+=20;
				g.DrawString("触发间隔: "+(TickMesN/1000f).ToString("0.00")+"秒", GUIset.ExpFont, drawTextColor, SX+Width+10, mShowY);
				
			}else if((ImageName=="SYS_PinInput"||ImageName=="SYS_PinOutput") && ExtendValue!=""){
				g.DrawString("引脚绑定: "+ExtendValue, GUIset.ExpFont, Brushes.OrangeRed, SX, SY+Height);
			}else if(ExtendValue!=""){
				g.DrawString("变量数据存放在", GUIset.ExpFont, drawTextColor, SX+Width+10, mShowY);
				mShowY+=20;
				g.DrawString(ExtendValue, GUIset.ExpFont, drawTextColor, SX+Width+10, mShowY);
				mShowY+=20;
			}
			
			if(ExtendValue1!=""){
				g.DrawString("当前时间: "+ExtendValue1, GUIset.ExpFont, drawTextColor, SX+Width+10, mShowY);
			}
			
		}
		
		
		
		
		
		
		/// <summary>
		/// Second drawing pass: interface link lines, candidate interface links, the pin pass,
		/// IPort refresh, and the interface overlay for the hovered module.
		/// </summary>
		public override void Draw2(Graphics g){
			if(PackHid)return;
			if(isNewTick!=0)return;
			
			
			DrawInterfaceLine(g);
			for(int i=0;ImagePanel.Flash && i<LinkInterfaceList.Length;i++){
				if(!ImagePanel.Flash)break;
				if(LinkInterfaceList[i][0]!="")continue;
				
				
				
				
				
				
				
				// Uses the same matching as AutoConnectInterface, but every candidate also gets a
				// dotted line from this slot's port. When several candidates match, all are shown
				// and none is linked.
				string vStr=LinkInterfaceList[i][1].Split('_')[1];
				int toPossibility=0;
				string toPossName=null;
				int toPossIndex=0;
				MyFileObject toPossMod=null;
				
				if(!myObjectList.isModuleLib){
					foreach(MyObject mod in myObjectList){
						if(!(mod is MyFileObject))continue;
						if(mod==this)continue;
						MyFileObject fmod=(MyFileObject)mod;
						for(int j=0;j<fmod.InterfaceList.Length;j++){
							if(vStr==(fmod.InterfaceList[j][1].Split('_')[1])){
								toPossibility++;
								toPossName=fmod.Name+"."+fmod.InterfaceList[j][2];
								toPossMod=fmod;
								toPossIndex=j;
								//-----
								IPort p=fmod.IPortList[j];
								Shape.DrawEngineLine(g, InterfacePreLinkPen, MidX+IPortList[InterfaceList.Length+i].MidX, 
								                     MidY+IPortList[InterfaceList.Length+i].MidY, 
								                     fmod.MidX+p.MidX, fmod.MidY+p.MidY);
							}
						}
					}
				}
				
				
				
				
				
				
				
				
				
				if(toPossibility==1){
					LinkInterfaceList[i][0]=toPossName;
					IPortList[InterfaceList.Length+i].TargetIPort=toPossMod.IPortList[toPossIndex];
				}
			}
			
			
			// The pin pass runs only while lines are shown.
			if(G.CGPanel.HideLine==0){
				for(int i=0;i<PORTList.Length;i++){
					PORTList[i].Draw3(g);
				}
				
				for(int i=0;i<ZWireList.Length;i++){
					ZWireList[i].Draw3(g);
				}
			}
			
			
			
			// IPorts refresh on every canvas pass; the interface overlay is drawn only for the
			// module under the mouse.
			if(!myObjectList.isModuleLib){
				for(int i=0;i<IPortList.Length;i++){
					IPortList[i].Refresh();
				}
				
				
				
				if(myObjectList.MouseOnObject==this){
					DrawInterface(g);
				}
			}
			
		}
		
		
		/// <summary>
		/// For each linked IPort, draws the middle part of the line between this module and the
		/// target module's centre.
		/// </summary>
		public void DrawInterfaceLine(Graphics g){
			if(PackHid)return;
			if(isNewTick!=0)return;
			
			float mX=MidX;
			float mY=MidY;
			
			// When the module's group is collapsed, lines start from the group's centre instead.
			// If the group is missing, a warning is logged and the module centre is used.
			if(!GroupVisible){
				n_GroupList.Group fg=G.CGPanel.mGroupList.FindGroup(GroupMes);
				if(fg!=null){
					mX=fg.GetMidX();
					mY=fg.GetMidY();
				}else{
					Warning.BUG("<DrawInterfaceLine> 模块分组为空! "+GroupMes);
				}
			}
			
			
			
			
			
			for(int i=0;i<IPortList.Length;i++){
				if(!IPortList[i].isLink)continue;
				
				if(IPortList[i].TargetIPort!=null){
					// The cast requires every linked target's owner to be a HardModule. Links to a
					// module inside the same collapsed group are skipped.
					HardModule pm=(HardModule)IPortList[i].TargetIPort.Owner;
					
					
					if(!GroupVisible && pm.GroupMes==GroupMes)continue;
					
					float x1,y1,x2,y2;
					// RF and IR receivers draw the middle third with their own pens: with mX=0 and
					// a target MidX of 300, x1=100 and x2=200. Other links use 33% to 66% of the
					// span.
					if(IPortList[i].GetMessage()[1]=="linkinterface_RFreceive"){
						x1=mX+(IPortList[i].TargetIPort.Owner.MidX-mX)/3f;
						y1=mY+(IPortList[i].TargetIPort.Owner.MidY-mY)/3f;
						x2=mX+(IPortList[i].TargetIPort.Owner.MidX-mX)*2f/3f;
						y2=mY+(IPortList[i].TargetIPort.Owner.MidY-mY)*2f/3f;
						
						g.DrawLine(GUIset.RF_Pen, x1, y1, x2, y2);
					}
					else if(IPortList[i].GetMessage()[1]=="linkinterface_IRreceive"){
						x1=mX+(IPortList[i].TargetIPort.Owner.MidX-mX)/3f;
						y1=mY+(IPortList[i].TargetIPort.Owner.MidY-mY)/3f;
						x2=mX+(IPortList[i].TargetIPort.Owner.MidX-mX)*2f/3f;
						y2=mY+(IPortList[i].TargetIPort.Owner.MidY-mY)*2f/3f;
						
						g.DrawLine(GUIset.IR_Pen, x1, y1, x2, y2);
					}else{
						x1=mX+(IPortList[i].TargetIPort.Owner.MidX-mX)*33f/100f;
						y1=mY+(IPortList[i].TargetIPort.Owner.MidY-mY)*33f/100f;
						x2=mX+(IPortList[i].TargetIPort.Owner.MidX-mX)*66f/100f;
						y2=mY+(IPortList[i].TargetIPort.Owner.MidY-mY)*66f/100f;
						
						g.DrawLine(GUIset.NOR_Pen, x1, y1, x2, y2);
					}
				}
			}
		}
		
		
		//--------------------------------------------
		unsafe public override void Draw3(Graphics g){
			if(PackHid)return;
			if(isNewTick!=0)return;
			
			if(G.CGPanel.HideLine==0){
				for(int i=0;i<PORTList.Length;i++){
					PORTList[i].Draw2(g, myObjectList);
				}
				
				for(int i=0;i<ZWireList.Length;i++){
					ZWireList[i].Draw2(g, myObjectList);
				}
			}
		}
		
		
		
		/// <summary>
		/// Draws the simulation overlays in the module's rotated and, when SwapPort is set,
		/// mirrored frame.
		/// </summary>
		unsafe public override void DrawSim(Graphics g){
			if(PackHid)return;
			if(isNewTick!=0)return;
			
			
			
			GraphicsState TheState;
			TheState=g.Save();
			SG.Rotate(MidX, MidY, Angle);
			
			if(SwapPort)SG.Swap(MidX, MidY, -1, 1);
			
			// Overlays appear only in simulate mode on the canvas with slot 0 filled. The saved
			// graphics state is restored on every path.
			if(!myObjectList.isModuleLib && G.SimulateMode && SimList.Length>0 && SimList[0]!=null){
				// When slot 0 has SimType 100, every object draws unconditionally.
				if(SimList[0].SimType==100){
					
					for(int i=0;i<SimList.Length;i++){
						
						if(SimList[i]!=null)SimList[i].Draw(g, MidX, MidY);
					}
					
					
					g.Restore(TheState);
				}else{
					for(int i=0;i<SimList.Length;i++){
						if(SimList[i]!=null){
							// Otherwise, type-0 objects draw only while DataList[Value1] is
							// non-zero and take their colour from DataList[3+i], so slot 2 reads
							// DataList[5]. Objects of other types always draw.
							if(SimList[i].SimType!=0 || DataList[SimList[i].Value1]!=0){
								if(SimList[i].SimType==0)SimList[i].SetColor(DataList[3+i]);
								SimList[i].Draw(g, MidX, MidY);
							}
						}
					}
					
					
					g.Restore(TheState);
				}
			}else g.Restore(TheState);
			
		}
		
		
		
		/// <summary>
		/// Draws each PORTList pin's line index; ZWire pins are not included.
		/// </summary>
		public void DrawLineIndex(Graphics g){
			if(PackHid)return;
			if(isNewTick!=0)return;
			
			for(int i=0;i<PORTList.Length;i++){
				PORTList[i].DrawLineIndex(g, myObjectList);
			}
		}
		/// <summary>
		/// Skipped while the module is pressed. It draws the info panel that SetUserValue creates.
		/// </summary>
		public override void DrawHighLight(Graphics g){
			if(PackHid)return;
			if(isNewTick!=0)return;
			if(isMousePress)return;
			
			int x1=SX-4;
			int y1=SY-4-ExYHPadding;
			int x2=Width-1+8;
			int y2=Height-1+8+ExYLPadding*2;
			VPanel.Draw(g);
		}
		//------------------------------------------------
		public string GetBindKeyList(){
			string outString="";
			for(int i=0;i<SimList.Length;i++){
				if(SimList[i]!=null){
					if(SimList[i].SimType==51 || SimList[i].SimType==101 || SimList[i].SimType==102){
						outString+=((int)SimList[i].BindKey)+",";
						continue;
					}
				}
				outString+=",";//保持键值数和针脚数的同步性(以便与驱动文件的同步)
			}
			return outString.TrimEnd(',');
		}
		/// <summary>
		/// Reverses GetBindKeyList: field i goes to slot i. Empty fields, null slots and non-key
		/// types are skipped, Keys.None is ignored, and text that does not parse logs a warning
		/// without stopping the loop. Any applied key sets GUIcoder.UseBindKey.
		/// </summary>
		public void SetBindKeyList(string[] ss){
			for(int i=0;i<ss.Length;i++){
				if(SimList[i]!=null &&  ss[i]!=""){
					if(SimList[i].SimType==51 || SimList[i].SimType==101 || SimList[i].SimType==102){//直接设置, 而不影响其他按键
						try{
							Keys k=(Keys)int.Parse(ss[i]);
							if(k!=Keys.None){
								SimList[i].BindKey=k;
								GUIcoder.UseBindKey=true;
							}
						}catch{
							Warning.BUG("<SetBindKeyList> 绑定按键异常: - ["+ss[i]+"]");
						}
					}
				}
				
			}
		}
		/// <summary>
		/// Key presses reach only key-type simulation objects (51, 101, 102); MyKeyUp does the same
		/// for releases.
		/// </summary>
		public void MyKeyDown(System.Windows.Forms.Keys k){
			for(int i=0;i<SimList.Length;i++){
				if(SimList[i]!=null){
					if(SimList[i].SimType==51 || SimList[i].SimType==101 || SimList[i].SimType==102){
						SimList[i].MyKeyDown(k);
					}
				}
			}
		}
		public void MyKeyUp(System.Windows.Forms.Keys k){
			for(int i=0;i<SimList.Length;i++){
				if(SimList[i]!=null){
					if(SimList[i].SimType==51 || SimList[i].SimType==101 || SimList[i].SimType==102){
						SimList[i].MyKeyUp(k);
					}
				}
			}
		}
		//---------------------------------------------------------------------
		public bool s_t_Angle;
		/// <summary>
		/// When s_t_Angle is set, GetRealPoint rotates by this free angle in polar form instead of
		/// using the right-angle Angle.
		/// </summary>
		public float s_Angle;
		
		/// <summary>
		/// Handles a press in a fixed order: simulation objects first, then interface-module
		/// linking, then PORTList pins, ZWire pins and interface ports, and finally the start of a
		/// drag. A pin link takes two clicks: the first stores myObjectList.SelectPort, and the
		/// second checks the pair and sets TargetPort.
		/// </summary>
		public override bool MouseDown1(int mX, int mY){
			//------------------------------------------------------------
			if(PackHid)return false;
			bool MouseIsDown=false;
			bool Quit=false;
			// Simulation objects see the press first, in coordinates relative to the centre; a
			// press they accept suppresses highlighting.
			SimMouseDown(out MouseIsDown, out Quit, mX-MidX, mY-MidY);
			if(MouseIsDown){
				IgnoreHighLight=true;
			}
			if(Quit)return true;
			//------------------------------
			
			if(!MouseIsInside(mX, mY)){
				// A press outside the module only clears its highlight. The return value reports
				// whether a simulation object took the press.
				if(isHighLight)isHighLight=false;
				return MouseIsDown;
			}
			// While an INTERFACE pin is selected, clicking another module's body links that pin to
			// the whole module; clicking the pin's own module is refused.
			if(myObjectList.SelectPort!=null && myObjectList.SelectPort.FuncName=="INTERFACE"){
				if(myObjectList.SelectPort.Owner==this){
					Warning.WarningMessage="不允许连接到自身: "+Name;
					return true;
				}
				myObjectList.SelectPort.TargetModule=this;
				myObjectList.SelectPort=null;
				return true;
			}
			PressPort=false;
			// Pins are hit-tested only while lines are shown (HideLine 0). With lines hidden, the
			// press falls through to interface ports and dragging.
			if(G.CGPanel.HideLine==0){
				//-----------------------------------------------------
				for(int i=0;i<PORTList.Length;i++){
					
					// On every press, C-Analog and C-Digital pins pass their absolute position to
					// the circuit line list, before the hit test.
					if(PORTList[i].FuncName==",C-Analog," || PORTList[i].FuncName==",C-Digital,"){
						G.CGPanel.myCLineList.SetMoveStatus((int)(MidX+PORTList[i].X), (int)(MidY+PORTList[i].Y));
					}
					
					
					
					// Pins of a packed module are skipped, except when the pack allows master pins
					// and this is a control module, for the MASTER pins of a SYS_iport, and for
					// UART pins.
					if(PackOwner!=null && (!PackOpenMPort || !isControlModule) && !(ImageName=="SYS_iport" && PORTList[i].ClientType=="MASTER") && PORTList[i].FuncName!=",UART,"){
						//打开列表包之后跳过列表包中(且设为不可链接)的针脚
						continue;
					}
					
					// Every branch that links or rejects ends with break, so one press makes at
					// most one connection; only the C-line branch continues scanning.
					if(PORTList[i].isMouseInPort(mX,mY)){
						
						IgnoreHighLight=true;
						
						
						
						PressPort=true;
						//----------------------------------------
						
						
						
						//-------------------------------------
						if(myObjectList.SelectPort==null){
							// With nothing selected, a press on a C-line pin starts a new circuit
							// line at the cursor unless one is already being pressed, and the pin
							// is not selected.
							if(PORTList[i].FuncName==",C-Analog," || PORTList[i].FuncName==",C-Digital,"){
								if(!G.CGPanel.myCLineList.ExistPress){
									G.CGPanel.myCLineList.AddList(true, mX, mY, mX, mY);
								}else{
									G.CGPanel.myCLineList.NotAddList=true;
								}
								
								continue;
							}
							
							// Both branches select the pin, whether or not it is already
							// connected.
							if(PORTList[i].TargetPort!=null){//貌似不需要这么做
								myObjectList.SelectPort=PORTList[i];
							}else{
								//-----------------------------------------
								
								myObjectList.SelectPort=PORTList[i];
							}
							break;
						}
						// Second click: SP is the pin from the first click. The pair is reordered
						// so that p1 is the side that will hold TargetPort, normally the CLIENT.
						// tvCI carries the first pin's colour over to the new link.
						Port SP=myObjectList.SelectPort;
						int tvCI=SP.ColorIndex;
						Port p1=SP;Port p2=PORTList[i];
						if(p1.ClientType=="MASTER" && p2.ClientType=="CLIENT"){
							Port tPort=p1;p1=p2;p2=tPort;
						}
						// Between two CLIENT pins, a LINE pin is moved to p2 so that the other pin
						// targets it.
						if(p1.ClientType=="CLIENT" && p2.ClientType=="CLIENT" && p1.FuncName==",LINE,"){
							Port tPort=p1;p1=p2;p2=tPort;
						}
						if(p1.isBus!=p2.isBus){
							Warning.WarningMessage="主从针脚的总线类型必须相同:\n"
							+p1.isBus+" "+p2.isBus;
							break;
						}
						// Only a pin and its same-named duplicate on the same module are refused
						// here; other pins of one module may connect to each other.
						if(p1.Owner==p2.Owner && p1.Name==p2.Name){
							Warning.WarningMessage="面包板类模块自身的同名针脚不允许相连:\n"
							+p1.Name;
							break;
						}
						
						// A PULL pin is always placed in p1 and simply targets the other pin, with
						// no type checks.
						if(p2.FuncName==",PULL,"){//互斥
							Port tPort=p1;p1=p2;p2=tPort;
						}
						if(p1.FuncName==",PULL,"){
							p1.TargetPort=p2;
						}else if(p1.FuncName==",LINE,"){
							// A LINE pin targets a MASTER directly. With a non-master partner the
							// direction reverses: the partner targets the LINE pin and the LINE
							// pin's own target is cleared.
							if(p2.ClientType=="MASTER"){
								p1.TargetPort=p2;
							}else{
								p2.TargetPort=p1;
								p1.TargetPort=null;
							}
						}else if(p2.FuncName==",LINE,"){
							if(p1.ClientType=="MASTER"){
								p2.TargetPort=p1;
							}else{
								p1.TargetPort=p2;
								p2.TargetPort=null;
							}
						}else{
							// Otherwise the link must go from CLIENT to MASTER, except when either
							// side is a GND or VCC-family pin, which may join in either role.
							if(p1.ClientType!="CLIENT" || p2.ClientType!="MASTER"){
								if(p2.FuncName!=",GND,"
								   && p1.FuncName!=",GND,"
								   && p2.FuncName!=",VCC,"
								   && p1.FuncName!=",VCC,"
								   && p2.FuncName!=",VCC6V-9V,"
								   && p1.FuncName!=",VCC6V-9V,"
								   && p2.FuncName!=",VCC3.3V,"
								   && p1.FuncName!=",VCC3.3V,"
								   ){
									Warning.WarningMessage="只能链接主从针脚:\n"
									+p1.Owner.Name+" "+p1.Name+"\n"
									+p2.Owner.Name+" "+p2.Name;
									break;
								}
							}
							
							
							
							
							
							// FuncName holds a comma-wrapped function list, and compatibility is
							// normally containment of p1's list in p2's. For example, ',SDA,'
							// against ',SDA,SCL' becomes ',SDA,SCL,' after the added comma and
							// matches. These flags add exceptions: RxD/TxD prefix matches, VCCA to
							// the supply chosen by GUIcoder.isVCC3_3, and INT to IN when the CPU
							// type is VM.
							bool the1=(p1.FuncName==",RxD," && p2.FuncName.IndexOf(",RxD")!=-1);
							bool the2=(p1.FuncName==",TxD," && p2.FuncName.IndexOf(",TxD")!=-1);
							bool the3=(GUIcoder.isVCC3_3 && p2.FuncName==",VCC3.3V," && p1.FuncName==",VCCA,");//当VCC为3.3V的时候
							bool the4=(!GUIcoder.isVCC3_3 && p2.FuncName==",VCC," && p1.FuncName==",VCCA,");//当VCC为5V的时候
							
							bool VM_PinInput=false;
							if(GUIcoder.cputype1 == "VM" && p1.FuncName==",INT," && (p2.FuncName+",").IndexOf(",IN,")!=-1){
								//是虚拟机, 那么虚拟机能够连接2个引脚(一个输入一个OR两个均可(绑定不一样)
								VM_PinInput=true;
							}
							
							// Remaining mismatches are accepted only for VCC6V-9V onto VCC, or VCC
							// and VCC3.3V in either direction; anything else is refused with a
							// warning.
							if(!VM_PinInput && !the1 && !the2 && !the3 && !the4 && (p2.FuncName+",").IndexOf(p1.FuncName)==-1
							   && !(p2.FuncName==",VCC,"&&p1.FuncName==",VCC6V-9V,")){
								
								bool the5=(p2.FuncName==",VCC3.3V," && p1.FuncName==",VCC,");
								bool the6=(p2.FuncName==",VCC," && p1.FuncName==",VCC3.3V,");
								
								if(!the5 && !the6){
									Warning.WarningMessage="针脚类型不同, 无法连接: "
									+p1.FuncName+" -> "+p2.FuncName;
									break;
								}
							}
							
							// The link is still made after this notice.
							if(p2.isNotUsePort()){
								System.Windows.Forms.MessageBox.Show("注意: 主板左上角的一排白色针脚(8个)尽量不要使用! 建议换成其他针脚.\n(详情参考主板的模块信息说明)");
							}
							
							p1.TargetPort=p2;
						}
						
						
						
						// A mid-port entry moves to the pin that holds the link: an index on the
						// selected MASTER pin or on p2 is handed to p1, swapped in the mid-port
						// list and cleared on the old pin.
						if(myObjectList.SelectPort.MidPortIndex!=-1 && myObjectList.SelectPort.ClientType=="MASTER"){
							p1.MidPortIndex=myObjectList.SelectPort.MidPortIndex;
							myObjectList.GPanel.myMidPortList.Swap(p1.MidPortIndex);
							myObjectList.SelectPort.MidPortIndex=-1;
						}
						if(p2.MidPortIndex!=-1){
							p1.MidPortIndex=p2.MidPortIndex;
							myObjectList.GPanel.myMidPortList.Swap(p1.MidPortIndex);
							p2.MidPortIndex=-1;
						}
						//----------------------
						p1.ColorIndex=tvCI;
						
						//------------------
						
						myObjectList.SelectPort=null;
						
						
						
						
						
						
						// Runs only after a successful link. Refused pairs break out before it and
						// leave the first pin selected.
						G.CGPanel.RefreshLinePortName();
						
						
						break;
					}
				}
				// ZWire pins follow stricter rules: there is no LINE or PULL handling and no power
				// exception, the owners must differ, the link goes strictly from CLIENT to MASTER,
				// and the sub-pin configurations must agree.
				for(int i=0;i<ZWireList.Length;i++){
					if(ZWireList[i].isMouseInPort(mX,mY)){
						PressPort=true;
						//----------------------------------------
						
						//-------------------------------------
						if(myObjectList.SelectPort==null){
							// As with PORTList, the first click only records the selection.
							myObjectList.SelectPort=ZWireList[i];
							break;
						}
						Port p1=myObjectList.SelectPort;
						Port p2=ZWireList[i];
						if(p1.ClientType=="MASTER" && p2.ClientType=="CLIENT"){
							Port tPort=p1;p1=p2;p2=tPort;
						}
						if(p1.isBus!=p2.isBus){
							Warning.WarningMessage="主从针脚的总线类型必须相同:\n"
							+p1.isBus+" "+p2.isBus;
							break;
						}
						if(p1.Owner==p2.Owner){
							Warning.WarningMessage="不能链接到自身模块的针脚:\n"
							+p1.Owner.Name+" "+p1.Name+"\n"
							+p2.Owner.Name+" "+p2.Name;
							break;
						}
						if(p1.ClientType!="CLIENT" || p2.ClientType!="MASTER"){
							Warning.WarningMessage="只能链接主从针脚:\n"
							+p1.Owner.Name+" "+p1.Name+"\n"
							+p2.Owner.Name+" "+p2.Name;
							break;
						}
						if((p2.FuncName+",").IndexOf(p1.FuncName)==-1){
							Warning.WarningMessage="针脚类型不同, 无法连接:\n"+p1.FuncName+" -> "+p2.FuncName;
							break;
						}
						
						// When both pins carry a sub-pin configuration, the strings must have the
						// same length and no position may be '1' on p1 but '0' on p2. '110'
						// against '100' fails at index 1, while '100' against '110' is accepted.
						if(p2.SubPortConfig!=null && p1.SubPortConfig!=null){
							if(p2.SubPortConfig.Length!=p1.SubPortConfig.Length){//设置应当一致
								Warning.WarningMessage="针脚数目配置不匹配,无法连接:\n"+p1.FuncName+" -> "+p2.FuncName;
								break;
							}
							bool ConfigMismatch=false;
							for(int idx=0;idx<p2.SubPortConfig.Length;idx++){
								if(p1.SubPortConfig[idx]=='1' && p2.SubPortConfig[idx]=='0'){
									Warning.WarningMessage="针脚数目配置不匹配,无法连接:\n"+p1.FuncName+" -> "+p2.FuncName;
									ConfigMismatch=true;
									break;
								}
							}
							if(ConfigMismatch)break;
						}
						
						
						p1.TargetPort=p2;
						myObjectList.SelectPort=null;
						
						break;
					}
				}
			}
			
			PressPort|=IPortListMouseDown(mX, mY);
			
			
			
			
			//--------------------------------------------------------------
			
			
			
			
			if(myObjectList.MouseOnObject==this && isMouseOnBase){
				
				// Dragging starts only when this module is the one under the mouse and the press
				// is on its base.
				isMousePress=true;//判断鼠标是否按下
				Last_mX=mX;
				Last_mY=mY;
				Start_mX=SX;Start_mY=SY;//移动测试
				
			}
			// Any press inside the module returns true, whether or not anything was linked.
			return true;
		}
		/// <summary>
		/// Offers the press, in the module's unrotated frame, to each simulation object, including
		/// objects after one has already accepted it. on reports any acceptance. Quit is set when a
		/// key-type object (51, 101, 102) or a type 27 object accepts, which makes MouseDown1
		/// return before pin handling. Nothing happens outside simulate mode.
		/// </summary>
		public void SimMouseDown(out bool on, out bool Quit, int mX, int mY){
			on=false;
			Quit=false;
			if(G.SimulateMode){
				int x=0;
				int y=0;
				GetRealPoint(mX, mY, ref x, ref y);
				for(int j=0;j<SimList.Length;j++){
					
					if(SimList[j]!=null){
						int tvx=x;
						int tvy=y;
						if(SimList[j].UserMouseDown(tvx, tvy)){
							on=true;
							if(SimList[j].SimType==51
							   || SimList[j].SimType==101 || SimList[j].SimType==102 || SimList[j].SimType==27){//虚拟虚拟机模块中有ON_MSG(27)
								Quit=true;
							}
							
						}
					}
				}
			}
		}
		
		
		
		
		
		/// <summary>
		/// Simulation objects always see the release; the press state is cleared only once
		/// isNewTick has reached 0.
		/// </summary>
		public override void MouseUp1(int mX,int mY){
			if(PackHid)return;
			//----------------------------------
			SimMouseUp();
			//----------------------------------
			if(isNewTick==0){//如果该模块为新建模块, 不允许松开鼠标
				isMousePress=false;
				ignoreHit=false;//让组件信息面板起效
			}
		}
		
		/// <summary>
		/// The release goes to every non-null simulation object, not only the one that took the
		/// press.
		/// </summary>
		public void SimMouseUp(){
			if(G.SimulateMode){
				for(int j=0;j<SimList.Length;j++){
					if(SimList[j]!=null)SimList[j].UserMouseUp();
				}
			}
		}
		
		
		/// <summary>
		/// Returns 0 when the cursor is outside and no drag is active, 1 when hovering or while a
		/// pin press is in progress, and 2 when the module moved or was just placed. When isNewTick
		/// is 3, the first move places the module and begins a drag; later moves count isNewTick
		/// down to 0, and the draw passes stay silent until it reaches 0.
		/// </summary>
		public override int MouseMove1(int mX, int mY){
			if(PackHid)return 0;
			if(isNewTick==3){
				isNewTick--;
				isMousePress=true;
				SX=mX-SX;//之前为0
				SY=mY-SY;//之前为0
				RefreshPanelLocation();
				Last_mX=mX;
				Last_mY=mY;
				Start_mX=SX;//移动测试
				Start_mY=SY;
				return 2;
			}
			
			if(isNewTick>0){
				isNewTick--;
			}
			// Simulation objects receive every move, in centre-relative coordinates, before the
			// hit tests.
			SimMouseMove(mX-MidX, mY-MidY);
			
			if(!MouseIsInside(mX, mY) && !isMousePress)return 0;
			
			
			
			
			
			// Hover targets are updated for pins and interface ports; when several overlap, the
			// last one in list order wins.
			G.CGPanel.TakeMoIndex=-1;
			G.CGPanel.TakePoIndex=-1;
			if(G.CGPanel.HideLine==0){
				for(int i=0;i<PORTList.Length;i++){
					if(PORTList[i].isMouseInPort(mX,mY)){
						myObjectList.MouseOnPort=PORTList[i];
					}
				}
				
				for(int i=0;i<ZWireList.Length;i++){
					if(ZWireList[i].isMouseInPort(mX,mY)){
						myObjectList.MouseOnPort=ZWireList[i];
					}
				}
			}
			
			for(int i=0;i<IPortList.Length;i++){
				if(IPortList[i].isMouseInPort(mX, mY)){
					myObjectList.MouseOnIPort=IPortList[i];
				}
			}
			
			if(!isMousePress)return 1;
			if(PressPort)return 1;//如果在拖线, 那么不允许拖动本组件
			
			// The module follows the mouse only once ShowPanelTime reaches 3. Its new corner is
			// the press-time corner plus the total mouse offset: a press at (100,80) with SX=40,
			// moved to (130,95), gives SX=70 and SY=Start_mY+15.
			if(G.CGPanel.myModuleList.ShowPanelTime>=3){
				int oSX=SX;
				int oSY=SY;
				SX=Start_mX+(mX-Last_mX);
				SY=Start_mY+(mY-Last_mY);
				// Circuit elements, or any module when Port.C_Rol is 0, snap their corner to the
				// grid; a snap that changed the position sets ShowPanelTime to 100.
				if(isCircuit || Port.C_Rol==0){
					bool isCross=ADjToCross();
					if(isCross)myObjectList.ShowPanelTime=100;
				}
				// Packed modules move by this step's delta, measured after snapping, not by the
				// total offset.
				PackModuleMove(SX-oSX, SY-oSY);
			}
			
			
			
			
			// Circuit lines are moved by the total offset since the press.
			G.CGPanel.myCLineList.AutoMove(SX-Start_mX, SY-Start_mY);
			
			
			
			
			RefreshPanelLocation();
			
			return 2;
		}
		
		
		
		//如果移动模块, 那么锁定的组件自动记录位置
		public void PackModuleMove(int mX, int mY){
			// Shifts every other HardModule whose PackOwner is set by the same delta and marks it
			// as moved; PackOwner values are not compared with each other.
			if(PackOwner==null)return;
			foreach(MyObject mo in myObjectList){
				if(mo==this)continue;
				if(!(mo is HardModule))continue;
				HardModule pm=(HardModule)mo;
				if(pm.PackOwner!=null){
					pm.SX+=mX;
					pm.SY+=mY;
					pm.isMoved=true;
					pm.RefreshPanelLocation();
				}
			}
		}
		
		/// <summary>
		/// Uses the same coordinate mapping as SimMouseDown; every simulation object receives the
		/// move whether or not the cursor is over it.
		/// </summary>
		public void SimMouseMove(int mX, int mY){
			if(G.SimulateMode){
				int x=0;
				int y=0;
				GetRealPoint(mX, mY, ref x, ref y);
				for(int j=0;j<SimList.Length;j++){
					if(SimList[j]!=null){
						int tvx=x;int tvy=y;
						SimList[j].UserMouseMove(tvx, tvy);
					}
					
				}
			}
		}
		
		/// <summary>
		/// Snaps the module's corner through Common.GetCrossValue and reports whether either
		/// coordinate changed.
		/// </summary>
		public bool ADjToCross(){
			int oSX=SX;int oSY=SY;
			SX=Common.GetCrossValue(SX);
			SY=Common.GetCrossValue(SY);
			return (SX!=oSX || SY!=oSY);
		}
		
		
		
		/// <summary>
		/// Converts an offset from the module centre on screen into the module's unrotated,
		/// unmirrored frame. At Angle 90 a screen offset of (10,0) becomes (0,-10); at 180 it
		/// becomes (-10,0); mirroring is then undone by negating x. With s_t_Angle set, the point
		/// is converted to polar form, s_Angle is added, it is converted back, and SwapPort is not
		/// applied. Other Angle values leave ox and oy as passed in.
		/// </summary>
		void GetRealPoint(int x, int y, ref int ox, ref int oy){
			int tx=x;int ty=y;
			if(s_t_Angle){
				float angle1;
				float rr=RA.GetR(out angle1, tx, ty);
				angle1+=s_Angle;
				float mxx,myy;
				RA.GetXY(out mxx, out myy, angle1, rr);
				ox=(int)mxx;
				oy=(int)myy;
				
			}else {
				switch(Angle){
				case 0:
					ox=tx;
					oy=ty;
					break;
				case 90:
					ox=ty;
					oy=-tx;
					break;
				case 180:
					ox=-tx;
					oy=-ty;
					break;
				case 270:
					ox=-ty;
					oy=tx;
					break;
					
				}
				if(SwapPort)ox=-ox;
			}
		}
		//----------------------------
		public void SetUserValue(string vName, string vGroupMes, string vLanguage, 
		                         int vX, int vY, int vAngle, bool swap){
			
			
			// Applies a saved placement after construction. SetAngle runs first, then SX/SY are
			// overwritten with the stored corner and the centre is saved again for later
			// rotations. Swap comes after the angle because it mirrors along the axis chosen by
			// the current Angle. VPanel is created here, so DrawHighLight needs this call first.
			Name=vName;
			GroupMes=vGroupMes;
			Language=vLanguage;
			
			SetAngle(vAngle);
			
			
			SX=vX;
			SY=vY;
			Lastmidx=MidX;
			Lastmidy=MidY;
			
			if(swap)Swap();
			
			VPanel=new MyFileObjectPanel(this);
			RefreshPanelLocation();
		}
		
		void SetAngle(int a){
			// Rebuilds the rotation from angle 0: 90 is one clockwise step, 180 is two, and 270 is
			// one counter-clockwise step; any other value leaves Angle at 0. Rol turns the pins'
			// current offsets, and the corner is then recentred on the last saved centre.
			Angle=0;
			switch(a){
			case 0:
				break;
			case 90:
				Rol(1);
				break;
			case 180:
				Rol(1);
				Rol(1);
				break;
			case 270:
				Rol(-1);
				break;
			}
			
			SX=Lastmidx-Width/2;
			SY=Lastmidy-Height/2;
		}
		
		
		
		
		
		
		
		
		
		/// <summary>
		/// Visits each changeable pin on p's module that shares p's name, gives it the function
		/// name, and makes it CLIENT if it already targets a pin, otherwise MASTER. It then
		/// recurses through each such pin's PrePort, spreading the name along linked modules.
		/// </summary>
		public void RefreshPrePortName(Port p, string FuncName){
			HardModule mod=p.Owner;
			for(int i=0;i<mod.PORTList.Length;i++){
				Port thisPort=mod.PORTList[i];
				if(!thisPort.CanChange)continue;
				if(thisPort.Name==p.Name){
					if(thisPort.TargetPort!=null){
						thisPort.ClientType="CLIENT";
					}else{
						thisPort.ClientType="MASTER";
					}
					thisPort.FuncName=FuncName;
					if(thisPort.PrePort!=null)RefreshPrePortName(thisPort.PrePort, FuncName);
				}
			}
		}
		/// <summary>
		/// Renames only same-named pins currently typed ',LINE,' to the client's function; p itself
		/// becomes MASTER and the others become CLIENT. There is no recursion.
		/// </summary>
		void RefreshTargetPortName(Port p, Port clientp){
			string FuncName2=clientp.FuncName;
			HardModule mod=p.Owner;
			for(int i=0;i<mod.PORTList.Length;i++){
				Port thisPort=mod.PORTList[i];
				if(!thisPort.CanChange)continue;
				if(thisPort.Name==p.Name && thisPort.FuncName==",LINE,"){
					if(thisPort==p){
						thisPort.ClientType="MASTER";
					}else{
						thisPort.ClientType="CLIENT";
					}
					
					
					thisPort.FuncName=FuncName2;
				}
			}
		}
		/// <summary>
		/// Resets every same-named changeable pin to a CLIENT ',LINE,'. If any of them targets a
		/// pin, the function name of the last such target is then spread from p through
		/// RefreshPrePortName.
		/// </summary>
		void RefreshTargetPortName1(Port p){
			HardModule mod=p.Owner;
			Port MPort=null;
			for(int i=0;i<mod.PORTList.Length;i++){
				Port thisPort=mod.PORTList[i];
				if(!thisPort.CanChange)continue;
				if(thisPort.Name==p.Name){
					thisPort.ClientType="CLIENT";
					thisPort.FuncName=",LINE,";
					if(thisPort.TargetPort!=null)MPort=thisPort.TargetPort;
				}
			}
			if(MPort!=null)RefreshPrePortName(p, MPort.FuncName);
		}
		/// <summary>
		/// Resets same-named changeable pins to CLIENT ',LINE,' and follows each one's PrePort
		/// recursively.
		/// </summary>
		void ClearPortName(Port p){
			HardModule mod=p.Owner;
			for(int i=0;i<mod.PORTList.Length;i++){
				Port thisPort=mod.PORTList[i];
				if(!thisPort.CanChange)continue;
				if(thisPort.Name==p.Name){
					thisPort.ClientType="CLIENT";
					thisPort.FuncName=",LINE,";
					if(thisPort.PrePort!=null)ClearPortName(thisPort.PrePort);
				}
			}
		}
		
		public Port GetPort(string Name){
			// Tries the name directly first. If that fails, HModCommon.GetName maps it through
			// ConfigList and the lookup is retried once; a null mapping returns null.
			Port tPort=GetPortInner(Name);
			if(tPort!=null)return tPort;
			Name=HModCommon.GetName(ConfigList, Name);
			if(Name==null)return null;
			tPort=GetPortInner(Name);
			return tPort;
		}
		public Port GetPortInner(string Name){
			// A name such as '#3' selects PORTList[3] by index, so ZWire pins cannot be reached
			// this way. Other names return the first exact match, searching PORTList before
			// ZWireList.
			if(Name.StartsWith("#")){//根据序号寻找
				int Index=int.Parse(Name.Substring(1));
				return PORTList[Index];
			}
			for(int i=0;i<PORTList.Length;i++){
				if(PORTList[i].Name==Name){
					return PORTList[i];
				}
			}
			for(int i=0;i<ZWireList.Length;i++){
				if(ZWireList[i].Name==Name){
					return ZWireList[i];
				}
			}
			return null;
		}
		
		
		//-------------------------------------------------------------------
		public void Rol(int way){
			// Turns the module by 90 degrees: way 1 turns clockwise on screen and way -1
			// counter-clockwise. The centre is saved first because Width and Height change, and
			// the corner is rebuilt from it. Pin offsets map from (x,y) to (-way*y, way*x), so
			// with way 1 a pin at (10,-4) moves to (4,10) and a RIGHT-facing pin now faces DOWN.
			Lastmidx=MidX;
			Lastmidy=MidY;
			
			if(way==1){
				if(Angle==270)Angle=0;
				else Angle+=90;
			}else{
				if(Angle==0)Angle=270;
				else Angle-=90;
			}
			//-----------------------
			switch(Angle){
			// Width and Height describe the on-screen box, so they swap at 90 and 270: a 200x80
			// source at CScale 0.5 is 100x40 at 0 degrees and 40x100 at 90.
			case 0:
				Width=(int)(SourceWidth*CScale);
				Height=(int)(SourceHeight*CScale);
				break;
			case 90:
				Width=(int)(SourceHeight*CScale);
				Height=(int)(SourceWidth*CScale);
				break;
			case 180:
				Width=(int)(SourceWidth*CScale);
				Height=(int)(SourceHeight*CScale);
				break;
			case 270:
				Width=(int)(SourceHeight*CScale);
				Height=(int)(SourceWidth*CScale);
				break;
			}
			
			//----------------------
			for(int i=0;i<PORTList.Length;i++){
				float tValue=PORTList[i].X;
				PORTList[i].X=-way*PORTList[i].Y;
				PORTList[i].Y=way*tValue;
				
				if(way==1){
					switch(PORTList[i].DirType){
					case E_DirType.UP:
						PORTList[i].DirType=E_DirType.RIGHT;
						break;
					case E_DirType.RIGHT:
						PORTList[i].DirType=E_DirType.DOWN;
						break;
					case E_DirType.DOWN:
						PORTList[i].DirType=E_DirType.LEFT;
						break;
					case E_DirType.LEFT:
						PORTList[i].DirType=E_DirType.UP;
						break;
					}
				}else{
					switch(PORTList[i].DirType){
					case E_DirType.UP:
						PORTList[i].DirType=E_DirType.LEFT;
						break;
					case E_DirType.RIGHT:
						PORTList[i].DirType=E_DirType.UP;
						break;
					case E_DirType.DOWN:
						PORTList[i].DirType=E_DirType.RIGHT;
						break;
					case E_DirType.LEFT:
						PORTList[i].DirType=E_DirType.DOWN;
						break;
					}
				}
				
				
			}
			//-----------------------
			for(int i=0;i<ZWireList.Length;i++){
				// ZWire pins turn with the same formula and direction changes as PORTList.
				float tValue=ZWireList[i].X;
				ZWireList[i].X=-way*ZWireList[i].Y;
				ZWireList[i].Y=way*tValue;
				
				if(way==1){
					switch(ZWireList[i].DirType){
					case E_DirType.UP:
						ZWireList[i].DirType=E_DirType.RIGHT;
						break;
					case E_DirType.RIGHT:
						ZWireList[i].DirType=E_DirType.DOWN;
						break;
					case E_DirType.DOWN:
						ZWireList[i].DirType=E_DirType.LEFT;
						break;
					case E_DirType.LEFT:
						ZWireList[i].DirType=E_DirType.UP;
						break;
					}
				}else{
					switch(ZWireList[i].DirType){
					case E_DirType.UP:
						ZWireList[i].DirType=E_DirType.LEFT;
						break;
					case E_DirType.RIGHT:
						ZWireList[i].DirType=E_DirType.UP;
						break;
					case E_DirType.DOWN:
						ZWireList[i].DirType=E_DirType.RIGHT;
						break;
					case E_DirType.LEFT:
						ZWireList[i].DirType=E_DirType.DOWN;
						break;
					}
				}
			}
			
			SX=Lastmidx-Width/2;
			SY=Lastmidy-Height/2;
			
			
			// Interface ports and the info panel are repositioned after the new corner is set.
			RefreshIPortList();
			RefreshPanelLocation();
		}
	}
}
