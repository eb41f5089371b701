/*
 * Serialises one diagram object into configuration text, where every line starts with "//" and
 * ends with ",\n". The single method tests the object's runtime type against a fixed chain of
 * checks and takes the first branch that matches. Each branch writes an opening tag, then the
 * fields that matter for that kind of object, then a closing tag. The result is built by string
 * concatenation and returned straight away. Any object type that no branch handles produces null,
 * so callers must allow for a null result.
 */
using System;
using n_MyObject;
using n_MyIns;
using n_ForeverIns;
using n_GNote;
using n_GVar;
using n_HardModule;
using n_ElseIns;
using n_IfElseIns;
using n_CondiEndIns;
using n_UserFunctionIns;
using n_WaitIns;
using n_LoopIns;
using n_WhileIns;
using n_ExtIns;
using n_EventIns;
using n_FuncIns;
using n_Sprite;
using n_SimModule;
namespace n_GUIcoder {
    public static partial class GUIcoder{
        /// <summary>
        /// Stateless and static, so it can be called for each object in any order. The caller
        /// decides how the returned blocks are joined.
        /// </summary>
        public  /*
          *作用: 
          *　Coder使用的配置文件内容生成
          *　输入当前对象，就返回字符串形式的配置文件
          *　文件配置格式见Coder项目中的CoderConfig.cs
          * */
        static string
          SaveConfig(MyObject o){
            // Starts empty, and every branch appends to it. Each branch returns its own text, so
            // the blocks never mix.
            string Result="";
            if(o is GNote){
              GNote dd=(GNote)o;
              // A note block runs from the [描述] tag to the [描述结束] tag, with the free text of the
              // note placed between [参数] and [参数结束].
              Result+="//[描述],\n"; // 开始描述
              Result+="//[名称] "+dd.Name+",\n"; // 名称
              Result+="//[代码] "+dd.isCode+",\n"; // 是否为代码备注
              // The image and group lines are written only when their values are non-null. This
              // means a reader cannot count on them being present.
              if(dd.ImagePath!=null){
                Result+="//[图片] "+dd.ImagePath+",\n";
              }
              Result+="//[cx] "+dd.isCX+",\n";
              if(dd.GroupMes!=null){
                Result+="//[分组] "+dd.GroupMes+",\n";
              }
              Result+="//[坐标] X = "+dd.SX+",\n"; // 基本坐标
              Result+="//[坐标] Y = "+dd.SY+",\n";
              Result+="//[尺寸] Width = "+dd.Width+",\n";
              Result+="//[尺寸] Height = "+dd.Height+",\n";
              Result+="//[参数],\n"; // 参数
              if(dd.Value!=""){
                // Each line of a multi-line value becomes its own comment line. For example,
                // "a\nb" gives "//a,\n//b,\n". A value ending in '\n' also gives a final "//,"
                // line, because Split keeps the empty last piece.
                string[] BB=dd.Value.Split('\n');
                for(int i=0;i<BB.Length;i++){
                  Result+="//"+BB[i]+",\n";
                }
              }
              Result+="//[参数结束],\n"; // 结束参数
              Result+="//[描述结束],\n"; // 结束描述
              // Returning here keeps the type checks below from running for a note.
              return Result;
            }else
            if(o is HardModule){
              HardModule dd=(HardModule)o;
              // These start as null, and concatenating null in C# adds nothing. So a list with no
              // used entries writes no lines at all.
              string EventR=null;
              int i;
              for(i=0;i<dd.EventList.Length;i++){
                // An entry whose first element is empty counts as unbound and is skipped. Bound
                // entries print element 2 before element 0. For example, {"H", _, "P"} gives
                // "//[事件] P -> H,".
                if(dd.EventList[i][0]!=""){
                  EventR=EventR+"//[事件] "+dd.EventList[i][2]+" -> "+dd.EventList[i][0]+",\n";
                }
              }
              string VarR=null;
              for(i=0;i<dd.VarList.Length;i++){
                if(dd.VarList[i][0]!=""){
                  VarR=VarR+"//[参数] "+dd.VarList[i][2]+" = "+dd.VarList[i][0]+",\n";
                }
              }
              string LkinR=null;
              for(i=0;i<dd.LinkInterfaceList.Length;i++){
                if(dd.LinkInterfaceList[i][0]!=""){
                  LkinR=LkinR+"//[接口] "+dd.LinkInterfaceList[i][2]+" -> "+dd.LinkInterfaceList[i][0]+",\n";
                }
              }
              // In a component block the fixed header lines come first, then the event, parameter
              // and interface mappings in that order, then the extended values, placement,
              // simulation data and key bindings.
              Result+="//[组件],\n"; // 基本开始信息
              Result+="//[组件路径] "+dd.MacroFilePathPart+",\n";
              Result+="//[名称] "+dd.Name+",\n";
              if(dd.GroupMes!=null){
                Result+="//[分组] "+dd.GroupMes+",\n";
              }
              Result+="//[语言] "+dd.Language+",\n";
              if(dd.PackOwner!=null){
                Result+="//[封包] "+dd.PackOwner+",\n";
              }
              Result+=EventR; // 映射输出
              Result+=VarR;
              Result+=LkinR;
              // The extended values are left out when they are empty strings. A null value,
              // however, is still written, as "//[扩展参数] ,".
              if(dd.ExtendValue!=""){
                Result+="//[扩展参数] "+dd.ExtendValue+",\n";
              }
              if(dd.ExtendValue1!=""){
                Result+="//[扩展参数1] "+dd.ExtendValue1+",\n";
              }
              Result+="//[坐标] X = "+dd.SX+",\n";
              Result+="//[坐标] Y = "+dd.SY+",\n";
              // The size is saved only for components with this image name. For other components
              // the width and height are not written.
              if(dd.ImageName == "SYS_PADSHAP"){
                Result+="//[尺寸] Width = "+dd.Width+",\n";
                Result+="//[尺寸] Height = "+dd.Height+",\n";
              }
              Result+="//[角度] "+dd.Angle+",\n";
              Result+="//[翻转] "+dd.SwapPort+",\n";
              // The simulation line joins six values with commas on one line: centre X, centre Y,
              // angle, visibility, width and height, in that order.
              if(dd.InitTargetSObject!=null){
                Result+="//[仿真] "+dd.InitTargetSObject.MidX+","+dd.InitTargetSObject.MidY+","
                        +dd.InitTargetSObject.Angle+","
                        +dd.InitTargetSObject.Visible+"," 
                        +dd.InitTargetSObject.Width+","
                        +dd.InitTargetSObject.Height+",\n";
                // Sprite-specific data is added after the common simulation line. It covers the
                // image path list, then RolX, RolY, imgAngle and IIndex, then the no-hit list.
                if(dd.InitTargetSObject is Sprite){
                  Sprite SS=(Sprite)dd.InitTargetSObject;
                  Result+="//[S_Image] "+SS.GetImagePathList()+",\n";
                  Result+="//[S_Value] "+SS.RolX+","+SS.RolY+","+SS.imgAngle+","+SS.IIndex+",\n";
                  Result+="//[S_NotHit] "+SS.NotHitList+",\n";
                }
                // This tests TargetSObject rather than InitTargetSObject. It is reached only when
                // InitTargetSObject is non-null, because it sits inside that block.
                if(dd.TargetSObject is SimModule){
                  SimModule SS=(SimModule)dd.TargetSObject;
                  Result+="//[仿真M] "+SS.SwapPin+","+SS.StartPower+","+SS.SpeedDown+","+SS.Inertia+",\n";
                }
              }
              // The key bindings and the closing tag are written for every component, whether or
              // not it has simulation data.
              Result+="//[键值] "+dd.GetBindKeyList()+",\n";
              Result+="//[组件结束],\n"; 
              return Result;
            }else
            if(o is GVar){
              GVar dd=(GVar)o;
              Result+="//[变量],\n"; // 基本开始信息
              Result+="//[名称] "+dd.Name+",\n";
              if(dd.GroupMes!=null){
                Result+="//[分组] "+dd.GroupMes+",\n";
              }
              Result+="//[常量] "+dd.isConst+",\n";
              Result+="//[类型] "+dd.VarType+",\n";
              Result+="//[存储] "+dd.StoreType+",\n";
              Result+="//[参数],\n";
              // The variable's value is written one line per piece, the same way as a note's
              // value. The position lines follow after [参数结束].
              if(dd.Value!=""){
                string[] BB=dd.Value.Split('\n');
                for(int i=0;i<BB.Length;i++){
                  Result+="//"+BB[i]+",\n";
                }
              }
              Result+="//[参数结束],\n";
              Result+="//[坐标] X = "+dd.SX+",\n";
              Result+="//[坐标] Y = "+dd.SY+",\n";
              // Both the bitmap and the font type take their saved width and height from
              // BitmapWidth and BitmapHeight.
              if(dd.VarType=="bitmap"){
                Result+="//[尺寸] Width = "+dd.BitmapWidth+",\n";
                Result+="//[尺寸] Height = "+dd.BitmapHeight+",\n";
              }
              if(dd.VarType=="font"){
                Result+="//[尺寸] Width = "+dd.BitmapWidth+",\n";
                Result+="//[尺寸] Height = "+dd.BitmapHeight+",\n";
              }
              Result+="//[变量结束],\n";
              return Result;
            }else
            if(o is MyIns){
              MyIns I=(MyIns)o;
              if(I is ForeverIns){
                ForeverIns LL=(ForeverIns)I;
                Result+="//[ForeverIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                // The group is read through the base reference o. It is the same object as LL, so
                // the value is the same.
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/ForeverIns],\n";
                return Result;
              }else if(I is LoopIns){
                LoopIns LL=(LoopIns)I;
                Result+="//[LoopIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                // Instructions that carry an expression save its text, from MyEXP.Get(), as the
                // parameter. ForeverIns, ElseIns and CondiEndIns write no parameter line.
                Result+="//[参数] "+LL.MyEXP.Get()+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/LoopIns],\n";
                return Result;
              }else if(I is ExtIns){
                ExtIns LL=(ExtIns)I;
                Result+="//[ExtIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[参数] "+LL.MyEXP.Get()+",\n";
                // ExtIns is the only instruction that also saves the ShunXu value, which comes
                // between the parameter and the coordinates.
                Result+="//[顺序] "+LL.ShunXu+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/ExtIns],\n";
                return Result;
              }else if(I is WhileIns){
                WhileIns LL=(WhileIns)I;
                Result+="//[IfIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[参数] "+LL.MyEXP.Get()+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/IfIns],\n";
                return Result;
              }else if(I is IfElseIns){
                IfElseIns LL=(IfElseIns)I;
                Result+="//[IfElseIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[参数] "+LL.MyEXP.Get()+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/IfElseIns],\n";
                return Result;
              }else if(I is ElseIns){
                ElseIns LL=(ElseIns)I;
                Result+="//[ElseIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/ElseIns],\n";
                return Result;
              }else if(I is CondiEndIns) {
                CondiEndIns LL=(CondiEndIns)I;
                Result+="//[CondiEndIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/CondiEndIns],\n";
                return Result;
              }else if(I is WaitIns){
                WaitIns LL=(WaitIns)I;
                Result+="//[WaitIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[参数] "+LL.MyEXP.Get()+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/WaitIns],\n";
                return Result;
              }else if(I is EventIns){
                EventIns LL=(EventIns)I;
                Result+="//[EventIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                // Event instructions save their entry name in place of an expression. They also
                // save the ShowFollow flag as [展开].
                Result+="//[参数] "+LL.EventEntry+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[展开] "+LL.ShowFollow+",\n";
                Result+="//[/EventIns],\n";
                return Result;
              }else if(I is UserFunctionIns){
                UserFunctionIns LL=(UserFunctionIns)I;
                Result+="//[UserFunctionIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                // The mapping line is written only for instructions flagged as events. A missing
                // target is written as the literal text "null", so the line is present either way.
                if(LL.isEvent){
                  if (LL.Target != null){
                    Result+="//[映射] "+LL.Target.Name+",\n";
                  }else{
                    Result+="//[映射] null,\n";
                  }
                }
                // The user-defined name is saved as the parameter, and no expression is saved.
                Result+="//[参数] "+LL.UserName+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[展开] "+LL.ShowFollow+",\n";
                Result+="//[/UserFunctionIns],\n";
                return Result;
              }else if(I is FuncIns){
                FuncIns LL=(FuncIns)I;
                Result+="//[FuncIns],\n";
                Result+="//[名称] "+LL.Name+",\n";
                if(o.GroupMes!=null){
                  Result+="//[分组] "+o.GroupMes+",\n";
                }
                Result+="//[禁用] "+LL.isNote+",\n";
                Result+="//[参数] "+LL.MyEXP.Get()+",\n";
                Result+="//[坐标] X = "+LL.SX+",\n";
                Result+="//[坐标] Y = "+LL.SY+",\n";
                Result+="//[角度] "+LL.Angle+",\n";
                Result+="//[/FuncIns],\n";
                return Result;
              }else{
                // A MyIns subclass that is not listed above produces no text.
                return null;
              }
            }
            // This is reached by any MyObject that is not a note, component, variable or
            // instruction.
            return null;
          }
      }
}
