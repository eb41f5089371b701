/*
 * Generates source text for a chip program from a module list; problems are reported through
 * Warning calls rather than exceptions, except for parse or overflow failures. ConvertOneControl
 * turns one UI module into constant definitions, interface links and an include line. It appends
 * that module's runtime assignments to the caller's VarInit and claims named resources in the
 * shared ResourceList. ConvertOSCode takes a VarInit string and builds a main function plus OS
 * setup for one chip. Each call resets the static SMOS_OS_* strings and stores the OS_run count in
 * ml.RunNumber.
 */
namespace n_GUIcoder {
using System;
using n_GUIset;
using n_Debug;
using n_OS;
using n_MyPanel;
using n_MyObject;
using n_MyObjectList;
using n_MyFileObject;
using n_HardModule;
using n_UIModule;
using n_ConstString;
using n_ImagePanel;

	public static partial class GUIcoder {

		/// <summary>
		/// In each VarList row, column 0 holds the user value, column 1 a type tag split on '_',
		/// and column GetLC() the parameter name. IncPack starts null, and C# concatenation treats
		/// null as empty.
		/// </summary>
		static string ConvertOneControl( MyObjectList ml, int Index, ref string VarInit ) {
			UIModule um = ( UIModule )ml.ModuleList[Index];
			ResourceList rl = ml.myResourceList;
			string IncPack = null;
			int i = 0;
			while( i < um.VarList.Length ) {
				if( um.VarList[i][0] != "" ) {
					string var;
					var = um.VarList[i][1];
					string[] s = var.Split( new char[] { '_' } );
					// For a linkconst tag, s[1] is the emitted type; a module named M with
					// parameter P produces "M.P = M_P;" followed by the constant M_P.
					if( s[0] + "_" == "linkconst_" ) {
						IncPack += um.Name + "."+ um.VarList[i][um.GetLC()] + " = " + um.Name + "_" + um.VarList[i][um.GetLC()] + ";\n";

						//XX.Y = XX_Y;
						if( s.Length >= 4 && s[3] == "秒" ) {
							// With a value of "1.5", this emits int(1.5 * FixScale). float.Parse
							// throws on non-numeric text, and checked throws if the product
							// overflows int.
							string s1 = checked( (int)( float.Parse( um.VarList[i][0] ) * ConstString.FixScale ) ).ToString();
							IncPack += "const " + s[1] + " " + um.Name + "_" + um.VarList[i][um.GetLC()] + " = " + s1 + ";\n";
						}
						else if( s[1] == "fix" && um.VarList[i][0].IndexOf( "." ) == -1 ) {
							IncPack += "const " + s[1] + " " + um.Name + "_" + um.VarList[i][um.GetLC()] + " = " + um.VarList[i][0] + ".0;\n";
						}
						else {
							IncPack += "const " + s[1] + " " + um.Name + "_" + um.VarList[i][um.GetLC()] + " = " + um.VarList[i][0] + ";\n";
						}
					}
					else if( s[0] + "_" == "linkvar_" ) {
						// linkvar values are not constants; they become tab-indented assignments
						// that the caller later places inside main.
						VarInit += "	" + um.Name + "." + um.VarList[i][um.GetLC()] + " = " + um.VarList[i][0] + ";\n";
					}
					else {
						Warning.BUG( "未知的配置参数类型：" + s[0] );
					}
				}
				else {
					Warning.AddClashMessage( "C: 模块 [" + um.Name + "] 的参数 [" + um.VarList[i][um.GetLC()] + "] 需要进行设置" );
				}
				i = checked( i + 1 );
			}
			// A null list, or a list holding a single empty entry, means the module needs no
			// resources.
			if( um.ResourceList != null && (
			      um.ResourceList.Length != 1 ||
			      um.ResourceList[0] != "" )
			  ) {
				i = 0;
				while( i < um.ResourceList.Length ) {
					string s = um.ResourceList[i];
					// GetIndex returns -1 for an unknown name. A non-null GetUser means an earlier
					// module claimed the resource, so the first claimant in call order keeps it.
					int t = rl.GetIndex( s );
					if( t == -1 ) {
						Warning.BUG( "未知的资源名称: " + s );
					}
					else {
						string q = rl.GetUser( t );
						if( q != null ) {
							Warning.AddClashMessage( "模块[" + um.Name + "]需要的资源<" + s + ">已被<" + q + ">占用" );
						}
						else {
							rl.SetUser( t, um.Name, um.ImageName );
						}
					}
					i = checked( i + 1 );
				}
			}

			i = 0;
			// Column 0 of each link row is the target device; an empty target only raises a
			// warning and emits no link.
			while( i < um.LinkInterfaceList.Length ) {
				string var;
				var = um.LinkInterfaceList[i][0];
				if( var != "" ) {
					IncPack += um.Name + "." + um.LinkInterfaceList[i][um.GetLC()] + " -> " + var + ";\n";
				}
				else {
					Warning.AddClashMessage( "模块 [" + um.Name + "] 需要连接到目标设备才能运行" );
				}
				i = checked( i + 1 );
			}

			IncPack += "#define " + GetSysDefine( "language" ) + " " + um.Language + "\n";
			IncPack += "public " + um.Name + " =\n";
			// Drops everything up to and including the first space. With no space, IndexOf returns
			// -1, so Remove(0, 0) keeps the whole path.
			IncPack += "#include <" + um.IncPackFilePath.Remove( 0, checked( um.IncPackFilePath.IndexOf( ' ' ) + 1 ) ) + ">\n";
			return IncPack;
		}

		static string ConvertOSCode( int ChipIndex, MyObjectList ml, string VarInit, string ClientGUI, string ClientCode ) {
			string MainCode = "";
			if( GUIset.UseOS ) {
				MainCode = "void main" + ChipIndex + "()\n{\n	OS_VarInit();\n	OS" + ChipIndex + ".OS_init();\n";
			}
			else {
				MainCode = "void main" + ChipIndex + "()\n{\n";
			}

			//获取OS main函数的其余部分

			string OS_run_string = null;
			int runNumber = 0;
			int run100usNumber = 0;
			SMOS_OS_runDefine = "";
			SMOS_OS_runInit = "";
			SMOS_OS_runList = "";
			SMOS_OS_run100usList = "";
			string OS_init_string = null;
			string OS_init_control_string = null;
			string OS_init_menory_string = null;
			string OS_init_normal_string = null;
			bool isVHRemo=false;
			// Only file objects on this chip contribute init calls, run drivers and the VHRemo
			// flag.
			foreach( MyObject obj in ml ) {
				if( obj.ChipIndex != ChipIndex ) {
				}
				else if( obj is MyFileObject ) {
					//对象为文件类型
					MyFileObject obj1 = ( MyFileObject )obj;
					if(obj1 is HardModule)
					{
						HardModule hl=(HardModule)obj1;
						if(hl.isVHRemoModule)
						{
							isVHRemo=true;
						}
					}
					//查找是否有OS_init
					if( Contain( obj1, "function_", "OS_init" ) ) {
						if( obj1!=null && obj1.isControlModule ) {
							OS_init_control_string += "	" + obj1.Name + ".OS_init();\n";
						}
						else if( obj1.ImageName.StartsWith( "MEM_" ) ) {
							OS_init_menory_string += "	" + obj1.Name + ".OS_init();\n";
						}
						else {
							OS_init_normal_string += "	" + obj1.Name + ".OS_init();\n";
						}
					}
					//查找是否有OS_run
					if( Contain( obj1, "function_", "OS_run" ) ) {
						runNumber = checked( runNumber + 1 );
						// In SMOS mode each module gets a uint8 tick counter that is reset when it
						// reaches the module's OS_time. OS_run fires on that match instead of
						// being registered as an OS driver.
						if( SMOS ) {
							SMOS_OS_runDefine += "uint8 Tick_" + obj1.Name + ";\n";
							SMOS_OS_runInit += "	Tick_" + obj1.Name + " = 0;\n";
							SMOS_OS_runList += "	Tick_" + obj1.Name + " += 1;\n";
							SMOS_OS_runList += "	if( Tick_" + obj1.Name + " == " + obj1.Name + ".OS_time ) {\n";
							SMOS_OS_runList += "		Tick_" + obj1.Name + " = 0;\n";
							SMOS_OS_runList += "		"+obj1.Name+".OS_run();\n";
							SMOS_OS_runList += "	}\n";
						}
						else {
							OS_run_string += "	OS" + ChipIndex + ".CreateDriver( (#addr " + obj1.Name + ".OS_run), " + obj1.Name + ".OS_time );\n";
						}
					}
					//查找是否有OS_run100us
					if( Contain( obj1, "function_", "OS_run100us" ) ) {
						run100usNumber = checked( run100usNumber + 1 );
						if( SMOS ) {
							SMOS_OS_run100usList += obj1.Name + ".OS_run100us();\n";
						}
						else {
							OS_run_string += "	OS" + ChipIndex + ".CreateDriver100us( #addr " + obj1.Name + ".OS_run100us );\n";
						}
					}
				}
			}
			OS_init_string = OS_init_control_string + OS_init_menory_string + OS_init_normal_string;
			
			if(G.ccode.ExistPython()){
				OS_init_string+="	PYVM.Init();\n";
			}
			
			if(isVHRemo){
				MainCode+="	#.OS.REMO_DataChannelInit();\n";
			}
			if( !GUIset.UseOS ) {
				// Without an OS, every init step runs inline, followed by an inline "SEI" asm
				// line, Start() and an endless loop.
				MainCode += OS_init_string + OS_run_string + ClientGUI + VarInit + "	OS_VarInit();\n	#asm \"SEI\"\n	Start();\n	loop {}\n}\n";
			}
			else {
				MainCode += OS_init_string;
				if( !SMOS ) {
					MainCode += OS_run_string;
					if( os_type == OS_Type.DRIVER_TASK ) {
						MainCode += "	x_TempAddEvent = OS" + ChipIndex + ".CreateTask( #addr dispatch );\n";
					}
				}
				if( DebugOpen == true ) {
					MainCode += "	SYS_Debug.Debug_init();\n";
				}
				MainCode += ClientGUI + VarInit + "	OS" + ChipIndex + ".Start();\n";
			}

			string IncPack;
			IncPack = "\n//*******************************************************\n";
			if( GUIset.UseOS ) {
				string OS_PATH = "<system" + n_OS.OS.PATH_S + "os" + n_OS.OS.PATH_S + "os.txt>";
				// A panel-supplied OS path replaces the default system path only outside simulate
				// mode.
				if( ( !SimulateMode ) && ml.GPanel.OSPath != null ) {
					OS_PATH = ml.GPanel.OSPath;
				}
				IncPack += "OS" + ChipIndex + " =\n#include " + OS_PATH + "\n";
				// The run, 100 us and event counts are emitted as chip-suffixed constants and
				// assigned to the OS instance's size fields.
				IncPack += "const uint8 x" + ChipIndex + "_OS_R0 = " + runNumber + "; OS" + ChipIndex + ".RUN_NUMBER = x" + ChipIndex + "_OS_R0;\n";
				IncPack += "const uint8 x" + ChipIndex + "_OS_R1 = " + run100usNumber + "; OS" + ChipIndex + ".RUN100us_NUMBER = x" + ChipIndex + "_OS_R1;\n";
				IncPack += "const uint8 x" + ChipIndex + "_OS_R2 = " + ml.GPanel.EventNumber + "; OS" + ChipIndex + ".TASK_NUMBER = x" + ChipIndex + "_OS_R2;\n";
								
				if(G.ccode.ExistPython()){
					IncPack+="const uint16 x" + ChipIndex + "_OS_R3 = 450; OS" + ChipIndex + ".ComStackLength = x" + ChipIndex + "_OS_R3;\n";
				}
			}

			IncPack += ClientCode;
			IncPack += "#._start_ = main" + ChipIndex + ";\n";
			if( GUIset.UseOS ) {
				IncPack += "#.OS = OS" + ChipIndex + ";\n";
			}
			IncPack += MainCode;
			// Only the OS_run count is written back; the 100 us count is not.
			ml.RunNumber = runNumber;
			return IncPack;
		}
	}
}
