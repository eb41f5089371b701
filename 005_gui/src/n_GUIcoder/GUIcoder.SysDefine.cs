/*
 * Helpers for code generation over the module list. They form "$name$" system markers, test
 * whether a module declares an element, and build a file name from a chip's modules. GetAPI walks
 * modules, user functions and events to emit either an address table or a signature list.
 * GetPinYin produces camel-cased pinyin. VersionSwitch loads a table of renamed library files once
 * in Init, and its lookups rewrite old names to current ones.
 */
using System;
using System.Windows.Forms;
using n_MyFileObject;
using n_MyObject;
using n_UserFunctionIns;
using n_MyObjectList;
using n_EventIns;
using n_OS;
using n_GroupList;

namespace n_GUIcoder{
	public static partial class GUIcoder{
		public static bool isMakerLib=false;
		public static bool SaveProgram=false;
		public static bool IgnoreError=false;
		public static bool AutoMove=false;
		public static bool CodePython=false;


		private enum OS_Type{
			NONE,
			DRIVER,
			DRIVER_TASK
		}

		/// <summary>
		/// Wraps the name in dollar signs, so "abc" becomes "$abc$".
		/// </summary>
		public static string GetSysDefine( string s ){
			return "$"+s+"$";
		}
		/// <summary>
		/// Column 1 of each ElementList row is matched by prefix and column 2 by exact name. An
		/// empty list returns false.
		/// </summary>
		public static bool Contain( MyFileObject m, string Type, string Name){
			for( int i=0; i<m.ElementList.Length ; i++ ){
				if( m.ElementList[i][1].StartsWith( Type ) && m.ElementList[i][2]==Name ){
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Only MyFileObject entries of the given chip count. A control module adds the part of its
		/// image name before the first '-', or its ChipType when that part is "Nucleo". Other
		/// modules add their Name. For example, a control module "UNO-R3" followed by module "led1"
		/// gives "UNO_led1_". The loop stops at the sixth counted module before its underscore.
		/// With nothing added, a fixed fallback string is returned.
		/// </summary>
		public static string GetUserFileName( int ChipIndex, MyObjectList myModuleList ){
			string o="";
			int n=0;
			foreach( MyObject obj in myModuleList ){
				if( obj.ChipIndex!=ChipIndex )continue;
				if( obj is MyFileObject ){
					MyFileObject m=(MyFileObject)obj;
					if( m.ImageName=="SYS_Arduino" ){
						continue;
					}
				
					if( m!=null && m.isControlModule ){
						string image=m.ImageName;
						if( image.IndexOf("-")!=-1 ){
							string[] ss=image.Split('-');
							if( ss[0]=="Nucleo" ){
								o+=m.ChipType;
							}else{
								o+=ss[0];
							}
						}
					}else{
						o+=m.Name;
					}
					
					n++;
					if(n>5) break;
					o+="_";
				}
			}
			if( o=="" ){
				o="空文件";
			}
			return o;
		}
		/// <summary>
		/// With codemode true, the result is the "#addr" table closed by "];". Otherwise it is
		/// mess3, one line per function of the form "type  name".
		/// </summary>
		public static string GetAPI(MyObjectList myModuleList,bool codemode){
			string ADDR="[]#.code uint32 SYS_FuncList = [\n";
			string mess="";
			string mess2="LB_value = 0\n";
			string mess3="";
			int funcnum=0;
			mess2+="def Serial_Write1( id, fid, d1 ):\n\t#这里调用本地系统的串口发送函数\n";
			mess2+="def Serial_Write2( id, fid, d1, d2 ):\n\t#这里调用本地系统的串口发送函数\n";
			mess2+="def Serial_Write3( id, fid, d1, d2, d3 ):\n\t#这里调用本地系统的串口发送函数\n";
			mess2+="def Serial_Write4( id, fid, d1, d2, d3, d4 ):\n\t#这里调用本地系统的串口发送函数\n\n";
			string test="";
			
			foreach(object o in myModuleList){
				MyObject obj=(MyObject)o;
				if( !(obj is MyFileObject) ) continue;
				MyFileObject m=(MyFileObject)obj;
				if( m.ImageName=="SYS_delayer" ) continue;
				string[] ss=new string[m.ElementList.Length+128];				
				mess+="if( ID == "+m.Index+" ) {\n";
				for( int i=0; i<m.ElementList.Length; i++ ){
					if(m.ElementList[i][1].StartsWith("split")){
						test+="#---------------------------------------";
					}
					// Qualifying rows have a type starting with "function_" and a name not
					// starting with "OS_". After splitting on '_', strs[1] is the return type,
					// strs[2] equal to "old" excludes the row, and strs[1+k] gives the type of
					// parameter slot k.
					if( m.ElementList[i][1].StartsWith("function_") &&!m.ElementList[i][2].StartsWith("OS_") ){
						string[] strs=m.ElementList[i][1].Split('_');
						if( strs.Length>=3 && strs[2]=="old" ) continue;
						string[] str=m.ElementList[i][3].Split('+');
						// The display name is the module name, a dot, and the element's label
						// column (GetLC) with '+' removed. It is then qualified by the module's
						// group.
						string name=m.Name+"."+m.ElementList[i][m.GetLC()].Replace("+","");
						if(m.GroupMes!=null){
							name = Group.GetFullName( m.GroupMes, name );
						}
						ADDR+="\t#addr #."+name.Replace("#","_")+",\n";
						test+="#功能描述: "+m.Name+" "+m.ElementList[i][m.GetLC()]+"\n";
						
						// Each '#' marks a parameter slot, and the slots are numbered from 0. For
						// example, "m.set#to#" becomes "m.set#0to#1". A '!' prefix marks a
						// function with any slot typed other than int32 or bool.
						string[] strname=name.Split('#');
						string sstrname=strname[0];
						bool showfu=false;
						for( int ii=1; ii<strname.Length; ii++ ){//去掉功能中的无效结果作为对外函数说明
							string userid="?"+strs[1+ii];
							if(userid != "?int32" && userid != "?bool" ){
								showfu=true;
							}
							sstrname+="#"+(ii-1)+strname[ii];
						}
						if( showfu ){
							mess3+="!"+strs[1]+"  "+sstrname+"\n";
						}else{
							mess3+=strs[1]+"  "+sstrname+"\n";
						}
						test+="def "+m.NameList[2]+"_"+str[0]+"(";
						// Counts the "#" tokens in the '+'-split column 3 and names them a, b, c,
						// so ch-'a' ends up as the parameter count.
						char ch='a';
						for( int ii=1; ii<str.Length ; ii++ ){
							if(str[ii] != "#" ) continue;
							test+=" "+ch;
							ch++;
							if(ii==str.Length-1)test+=" ";
							else test+=", ";
						}
						mess+="\tif( n == "+i+" ) {";
						
						mess+=" #."+m.Name+"."+(m.ElementList[i][m.GetLC()].Replace("+","").Replace("#","_"))+"(";
						
						if(ch-'a'==0){
							test+="):\n\tSerial_Write1( "+m.Index+", "+i+" )\n\treturn LB_value\n";
							mess += "";
						}
						if(ch-'a'==1){
							test+="):\n\tSerial_Write1( "+m.Index+", "+i+", a )\n\treturn LB_value\n";
							mess += " a ";
						}
						if(ch-'a'==2){
							test+="):\n\tSerial_Write1( "+m.Index+", "+i+", a, b )\n\treturn LB_value\n";
							mess += " a, b ";
						}
						if(ch-'a'==3){
							test+="):\n\tSerial_Write1( "+m.Index+", "+i+", a, b, c )\n\treturn LB_value\n";
							mess += " a, b, c ";
						}
						if(ch-'a'==4){
							test+="):\n\tSerial_Write1( "+m.Index+", "+i+", a, b, c, d )\n\treturn LB_value\n";
							mess += " a, b, c, d ";
						}
						mess+="); }\n";
						funcnum++;

					}
				}
				mess+="}\n";
			}



			foreach( object o in myModuleList ){
				MyObject obj=(MyObject)o;
				// User functions get an '@' prefix when their remote name has parameter slots.
				// Their address entry uses GetFuncName rather than the remote name.
				if( obj is UserFunctionIns ){
					UserFunctionIns uu = (UserFunctionIns)obj;
					string rettype=uu.GetUserType();
					string name=uu.GetRemoName();
					if(obj.GroupMes!=null){
						name = Group.GetFullName( obj.GroupMes, name );
					}
					bool showfu=false;
					if( name.IndexOf("#")!=-1 ){
						showfu=true;
					}
					string[] strname=name.Split('#');
					string sstrname=strname[0];
					for( int ii=1; ii<strname.Length; ii++ ){//去掉功能中的无效结果作为对外函数说明
						sstrname+="#"+(ii-1)+strname[ii];
					}
					if( showfu ){
						mess3+="@"+rettype+"  "+sstrname+"\n";
					}else{
						mess3+=rettype+"  "+sstrname+"\n";
					}
					
					string scr_funcname=uu.GetFuncName();					
					if(obj.GroupMes!=null){
						scr_funcname = Group.GetFullName( obj.GroupMes, scr_funcname );
					}
					ADDR+="\t#addr #."+scr_funcname+",\n";
					
				}
				// Events are listed as void with no prefix, and their entry name serves for both
				// outputs.
				if( obj is EventIns ){
					EventIns uu = (EventIns)obj;
					string rettype="void";
					string name=uu.EventEntry;
					if(obj.GroupMes!=null){
						name = Group.GetFullName( obj.GroupMes, name );
					}
					mess3+=rettype+"  "+name+"\n";
					ADDR+="\t#addr #."+name+",\n";
				}		
			}
			if(codemode){
				return ADDR+"];\n";
			}else{
				return mess3;
			}		
		}

		/// <summary>
		/// After conversion, a space that is not the last character is dropped, and the next
		/// character loses 32 from its code, which turns an ASCII lowercase letter into uppercase.
		/// An underscore is kept as is. For example, "ni hao" becomes "niHao".
		/// </summary>
		public static string GetPinYin( string mes ){
			mes=NPinyin.Pinyin.GetPinyin(mes);
			string o="";
			for( int i=0; i<mes.Length; i++ ){
				if( mes[i]==' ' && i<mes.Length-1 ){
					i++;
					if( mes[i]!='_' ){
						o+=((char)(mes[i]-32)).ToString();
					}else{
						o+=((char)(mes[i])).ToString();
					}
				}else{
					o+=((char)(mes[i])).ToString();
				}
			}
			return o;
		}

		public delegate void SetLoadProgress(int n, int i);
	}
	public static class VersionSwitch{
		/// <summary>
		/// One row per line of the switch file, split on commas. Column 0 is the old file name and
		/// column 1 is its replacement.
		/// </summary>
		static string[][] LibVersion;
		public static void Init(){
			
			// Outer newlines are trimmed before splitting, so a trailing blank line adds no empty
			// row.
			string s=VIO.OpenTextFile( OS.ModuleLibPath+"versionswitch"+OS.PATH_S+"2017.10.8.txt" );
			string[] ss=s.Trim('\n').Split('\n');
			LibVersion=new string[ss.Length][];
			for( int i=0; i<LibVersion.Length; i++ ){
				LibVersion[i] = ss[i].Split(',');
			}
		}
		/// <summary>
		/// isuser chooses the base folder: the current project's FilePath or the module library
		/// path.
		/// </summary>
		public static string Switch( string FileName, bool isuser ){
			if( isuser ){
				return G.ccode.FilePath+Switch_nofull( FileName );
			}else{
				return OS.ModuleLibPath+Switch_nofull( FileName );
			}
		}
		/// <summary>
		/// The fixed substring rewrites run first. The table is then searched with the rewritten
		/// name, and only the first exact match in column 0 is applied. An unmatched name is
		/// returned unchanged.
		/// </summary>
		public static string Switch_nofull( string FileName ){
			if(FileName.IndexOf("育松电子")!=-1 ){
				FileName=FileName.Replace("育松电子","group1");
			}
			if(FileName.IndexOf("电子信息等级考试器材")!=-1 ){
				FileName=FileName.Replace("电子信息等级考试器材","电子学会等级考试器材");
			}
			if(FileName.IndexOf("等级考试普惠课程器材")!=-1 ){
				FileName=FileName.Replace("等级考试普惠课程器材","创客教育普惠课程器材");
			}
			for( int i=0; i<LibVersion.Length; i++ ){
				if( FileName==LibVersion[i][0] ){
					FileName=LibVersion[i][1];
					break;
				}
			}
			return FileName;
		}
	}

}
