/*
 * Loads saved GUI configuration text onto an image panel and builds the program source for
 * compilation from the current panel. AddTextToGPanel splits the text into rows whose first cell
 * is a section tag, and hands each section to a handler that returns the row index where the loop
 * resumes. The collected objects are then added to the panel while PasteMode is true.
 * GetUserProgram joins the user text with generated Python, strips out the @linkboy blocks through
 * GetCxCode, compiles the rest and appends the bytecode. GetCommonMes writes the workbench header
 * with the optional group settings.
 */
using System;
using n_MyIns;
using n_GUICommon;
using n_ImagePanel;
using n_MyObject;
using n_MyObjectList;
using n_Debug;
using n_PyET;
using n_PyCompiler;
namespace n_GUIcoder
{
	public static partial class GUIcoder
	{
		//--------------------------
		//          新增文本
		//--------------------------
		public static MyObject AddTextToGPanel(ImagePanel vGPanel,string GUItext)
		{
			PasteMode=true;
			string[][] GUIAdr=GetConfigFromText(GUItext);
			MyObjectList mList=new MyObjectList(vGPanel);
			for(int i=0;i<GUIAdr.Length;i++)
			{
				switch(GUIAdr[i][0])
				{
						case "[工作台]":
							// Each handler reads the rows of its own section and returns an index;
							// the loop's i++ then moves to the next row after it.
							i=TableConfig(vGPanel,GUIAdr,i);break;
						case "[描述]":
							i=NoteConfig(mList,GUIAdr,i);break;
						case "[组件]":
							i=ModuleConfig(vGPanel,mList,GUIAdr,i);break;
						case "[变量]":
							i=VarConfig(mList,GUIAdr,i);break;	
						case "[EventIns]":
							i=EventInsConfig(mList,GUIAdr,i);break;
						case "[ForeverIns]":
							i=ForeverInsConfig(mList,GUIAdr,i);break;	
						case "[LoopIns]":
							i=LoopInsConfig(mList,GUIAdr,i);break;	
						case "[IfIns]":
							i=WhileInsConfig(mList,GUIAdr,i);break;	
						case "[IfElseIns]":
							i=IfElseInsConfig(mList,GUIAdr,i);break;
						case "[ElseIns]":
							i=ElseInsConfig(mList,GUIAdr,i);break;	
						case "[CondiEndIns]":
							i=CondiEndInsConfig(mList,GUIAdr,i);break;	
						case "[WaitIns]":
							i=WaitInsConfig(mList,GUIAdr,i);break;	
						case "[FuncIns]":
							i=FuncInsConfig(mList,GUIAdr,i);break;						
						case "[ExtIns]":
							i=ExtInsConfig(mList,GUIAdr,i);break;	
						case "[UserFunctionIns]":
							i=UserFunctionInsConfig(mList,GUIAdr,i);break;
						case "[指令链接]":
							i=LinkInsConfig(mList,GUIAdr,i);break;	
						case "[UserFunction结构链接]":
							i=LinkUserFunctionConfig(mList,GUIAdr,i);break;	
						case "[Event结构链接]":
							i=LinkEventConfig(mList,GUIAdr,i);break;															
						case "[Loop结构链接]":
							i=LinkLoopConfig(mList,GUIAdr,i);break;							
						case "[Ext结构链接]":
							i=LinkExtConfig(mList,GUIAdr,i);break;						
						case "[Forever结构链接]":
							i=LinkForeverConfig(mList,GUIAdr,i);break;						
						case "[While结构链接]":
							i=LinkWhileConfig(mList,GUIAdr,i);break;						
						case "[IfElse结构链接]":
							i=LinkIfElseConfig(mList,GUIAdr,i);break;						
						case "[Else结构链接]":
							i=LinkElseConfig(mList,GUIAdr,i);break;						
						case "[IfElseEnd结构链接]":
							i=LinkIfElseEndConfig(mList,GUIAdr,i);break;
						default:
							// An unknown tag is only reported, and parsing carries on with the
							// next row.
							Warning.BUG("<配置类型解析> 未知的配置项: "+GUIAdr[i][0]);break;
	
				}
			}
			
			foreach(MyObject u in mList)
			{
				// Only instruction objects get a new name from SearchName before they join the
				// panel.
				if(u is MyIns)
					u.Name=GUICommon.SearchName(vGPanel);
				u.isSelect=false;
				u.NeedPasteMove=true;
				vGPanel.myModuleList.Add(u);
			}
			// This runs only after every object has been added to vGPanel.myModuleList.
			SetFollowVisible(mList,vGPanel);
			MyObject.PasteMoveTime=100;
			PasteMode=false;
			if(mList.MLength>0&&mList.ModuleList[0]!=null) //返回第一个加进来的东西 为了添加标签
				return mList.ModuleList[0];
			else return null;
		}
		//--------------------------
		//<src> 获得模块内部代码
		//--------------------------		
		public static string GetUserProgram()
		{
			ET.Clear();
			// Without Python the result is an empty string, while null means compile errors.
			if(G.ccode.ExistPython())
			{
				Compiler.SimTempSource=G.ccode.UserText+"\n<sys> noline\n"+ConvertUserPythonCode(0,G.CGPanel.myModuleList);
				// GetCxCode rewrites SimTempSource in place before Compile is called.
				string CxCode=GetCxCode(ref Compiler.SimTempSource);
				string ByteCode=Compiler.Compile(G.ccode.PathAndName);
				if(ET.isErrors())
				{
					return null;
				} else {
					G.CodeBox.SetByteCode(ByteCode);
					CxCode+="PYVM =\n#include <system"+n_OS.OS.PATH_S+"pyvm"+n_OS.OS.PATH_S+"Pack.txt>\n";
					return CxCode+ByteCode;
				}
			} else {
				return "";
			}
		}
		static string GetCxCode(ref string code)
		{

			string Normal=null;
			string Cx=null;
			string[] r=code.Split('\n');
			bool isPython=true;
			for(int i=0;i<r.Length;i++)
			{
				if(r[i].Trim(" \t".ToCharArray())=="@linkboy"){
					isPython=false;
					Normal+="\n";
				} else if(r[i].Trim(" \t".ToCharArray())=="@python"){
					isPython=true;
					Normal+="\n";
				}
				else if(isPython){
					Normal=Normal+r[i]+"\n";
				}else{
					Cx=Cx+r[i]+"\n";
					Normal+="\n";
				}
			}
			code=Normal;
			return Cx;
		}
		
		
		//-----------------------------
		//<src>  配置 工作台设置
		//-----------------------------
		public static string GetCommonMes()
		{
			string Text="//[工作台],\n";
			string mGroup=G.CGPanel.mGroupList.GetConfig();
			// The group line is written only when the group list returns a config.
			if(mGroup!=null)
			{
				Text+="//[分组] "+mGroup+"\n";
			}
			Text+="//[工作台结束],\n";
			return Text;
		}
		
		
		
	}
}
