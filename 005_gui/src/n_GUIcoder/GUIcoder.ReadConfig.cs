/*
 * Rebuilds graphical program objects from a saved configuration that has already been split into
 * rows of tokens, where each row starts with a bracketed tag. Each reader (ExtInsConfig through
 * CondiEndInsConfig, and ModuleConfig) starts at row i and consumes rows up to its closing tag. It
 * builds one object, adds it to myModuleList and returns the index it reached so the caller can
 * resume after the block. ModuleConfig gets the module's definition from
 * GetModuleFromMacroFileLoad, which reads either a lone .B driver file or a module file plus its
 * driver through GetModuleFromMacroFileBase. That method turns element rows into interface, link,
 * event and variable tables, and ModuleConfig later writes saved bindings into column 0 of those
 * tables. LoadExtendFile and ParseExtendMes read per-language extend_*.txt help text into
 * ModuleMessage objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using n_GUIset;
using n_HardModule;
using n_ImagePanel;
using n_MyObjectList;
using n_UIModule;
using n_EventLink;
using n_ExtIns;
using n_WhileIns;
using n_IfElseIns;
using n_ElseIns;
using n_CondiEndIns;
using n_Debug;
using n_OS;
using n_HModCommon;
using n_Common;

namespace n_GUIcoder
{
    /// <summary>
    /// 用于图形界面端的宏编码器,将文本编码成图形工件
    /// </summary>
    public static partial class GUIcoder
    {

        #region ConditionConfig
        /// <summary>
        /// 循环指令的配置
        /// </summary>
        /// <param name="myModuleList"></param>
        /// <param name="ConfigList"></param>
        /// <returns></returns>
        static int ExtInsConfig(MyObjectList myModuleList, string[][] ConfigList,int i)
        {
            // Reads one [ExtIns] block. Field values are collected into locals and applied only
            // after the loop, so the rows between the tags may come in any order. The index of the
            // [/ExtIns] row is returned, or ConfigList.Length if the block never closes.
            string UserName = null;
            string Group = null;
            string Par = null;
            int PosLeft = 0;		//	坐标X
            int PosTop = 0;			//  坐标Y
            int Angle = 0;			//  角度
            bool outNote = false;			//  禁用标记
            // sunxu starts true, so a block without a [顺序] row keeps that default; of the
            // condition readers in this file, only this one accepts [顺序].
            bool sunxu = true;
            // Stays null until the opening [ExtIns] row is met, and every use after the loop
            // depends on that row having come first.
            ExtIns newModule = null;
            for (; i < ConfigList.Length; i++)
            {
                String[] Config = ConfigList[i];
                // The opening row only creates the object, and continue skips the field checks for
                // it.
                if (Config[0] == "[ExtIns]")
                {
                    newModule = new ExtIns();
                    continue;
                }
                else if (Config[0] == "[/ExtIns]")
                {
                    // break leaves i on the closing row, and that index is what the method
                    // returns.
                    break;
                }
                else if (Config[0] == "[名称]")
                {
                    UserName = Config[1];
                }
                else if (Config[0] == "[分组]")
                {
                    Group = Config[1];
                }
                else if (Config[0] == "[禁用]")
                {
                    // Only the exact text True sets the flag; any other value, lower-case true
                    // included, clears it.
                    if (Config[1] == "True")
                    {
                        outNote = true;
                    }
                    else
                    {
                        outNote = false;
                    }
                }
                else if (Config[0] == "[顺序]")
                {
                    // Same exact-match rule as the flag above: only True keeps ordering on, and
                    // anything else turns it off.
                    if (Config[1] == "True")
                    {
                        sunxu = true;
                    }
                    else
                    {
                        sunxu = false;
                    }
                }
                else if (Config[0] == "[参数]")
                {
                    // Rejoins every token after the tag with single spaces, because the row was
                    // split on spaces: {"[参数]","a","b"} gives "a b". Par starts null, and in C#
                    // null plus text is just that text, so no leading space appears.
                    for (int a = 1; a < Config.Length; a++)
                    {
                        Par += Config[a];
                        if (a != Config.Length - 1)
                        {
                            Par += " ";
                        }
                    }
                }
                else if (Config[0] == "[角度]")
                {
                    // int.Parse throws FormatException on non-numeric text, and this method does
                    // not catch it, so the exception reaches the caller.
                    Angle = int.Parse(Config[1]);
                }
                else if (Config[0] == "[坐标]")
                {
                    // A coordinate row names the axis in its second token and gives the number in
                    // its fourth; the third token is not read.
                    if (Config[1] == "X")
                    {
                        PosLeft = int.Parse(Config[3]);
                    }
                    else if (Config[1] == "Y")
                    {
                        PosTop = int.Parse(Config[3]);
                    }
                    else
                    {
                        // An axis other than X or Y is passed to ConfigError with the
                        // LoopInsConfig label.
                        ConfigError("<LoopInsConfig> 未知的坐标配置项: " + Config[1]);
                    }
                }
                else
                {
                    ConfigError("<LoopInsConfig> 未知的配置项: " + Config[0]);
                }
            }
            // Fields whose rows were absent keep their defaults: null name, group and parameter,
            // zero position and angle, and not disabled.
            newModule.isNote = outNote;
            // Position and angle are passed together with the name, group and joined parameter
            // text through a single SetUserValue call.
            newModule.SetUserValue(UserName, Group, Par, PosLeft, PosTop, Angle);
            newModule.ShunXu = sunxu;
            // The module is added only here, after the closing row, so each call adds exactly one
            // ExtIns.
            myModuleList.Add(newModule);
            return i;
        }

        /// <summary>
        /// 循环指令的配置
        /// </summary>
        /// <param name="myModuleList"></param>
        /// <param name="ConfigList"></param>
        /// <returns></returns>
        static int WhileInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            // Same row-by-row scheme as ExtInsConfig, but it builds a WhileIns. The block is
            // delimited by [IfIns] and [/IfIns] rows, its messages carry the IfInsConfig label,
            // and it has no [顺序] case, so such a row goes to ConfigError.
            string UserName = null;
            string Group = null;
            string Par = null;
            int PosLeft = 0;		//	坐标X
            int PosTop = 0;			//  坐标Y
            int Angle = 0;			//  角度
            bool outNote = false;			//  禁用标记
            WhileIns newModule = null;
            for (; i < ConfigList.Length; i++)
            {
                String[] Config = ConfigList[i];
                // The WhileIns is created when the [IfIns] row is met; continue keeps that row out
                // of the field checks.
                if (Config[0] == "[IfIns]")
                {
                    newModule = new WhileIns();
                    continue;
                }
                else if (Config[0] == "[/IfIns]")
                {
                    break;
                }
                else if (Config[0] == "[名称]")
                {
                    UserName = Config[1];
                }
                else if (Config[0] == "[分组]")
                {
                    Group = Config[1];
                }
                else if (Config[0] == "[禁用]")
                {
                    // Exact match on True; every other value leaves the flag false.
                    if (Config[1] == "True")
                    {
                        outNote = true;
                    }
                    else
                    {
                        outNote = false;
                    }
                }
                else if (Config[0] == "[参数]")
                {
                    // Tokens after the tag are rejoined with single spaces; a row with only the
                    // tag leaves Par null.
                    for (int a = 1; a < Config.Length; a++)
                    {
                        Par += Config[a];
                        if (a != Config.Length - 1)
                        {
                            Par += " ";
                        }
                    }
                }
                else if (Config[0] == "[角度]")
                {
                    Angle = int.Parse(Config[1]);
                }
                else if (Config[0] == "[坐标]")
                {
                    // The axis is the second token and the value the fourth, as in the other
                    // readers.
                    if (Config[1] == "X")
                    {
                        PosLeft = int.Parse(Config[3]);
                    }
                    else if (Config[1] == "Y")
                    {
                        PosTop = int.Parse(Config[3]);
                    }
                    else
                    {
                        ConfigError("<IfInsConfig> 未知的坐标配置项: " + Config[1]);
                    }
                }
                else
                {
                    ConfigError("<IfInsConfig> 未知的配置项: " + Config[0]);
                }
            }
            // The values read are applied in one call, and the closing-row index is returned.
            newModule.isNote = outNote;
            newModule.SetUserValue(UserName, Group, Par, PosLeft, PosTop, Angle);
            myModuleList.Add(newModule);
            return i;
        }

        /// <summary>
        /// 判断指令的配置
        /// </summary>
        /// <param name="myModuleList"></param>
        /// <param name="ConfigList"></param>
        /// <returns></returns>
        static int IfElseInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            // Reads an [IfElseIns] block into a new IfElseIns. It accepts name, group, disabled
            // flag, parameter text, angle and X/Y coordinates, and returns the index of
            // [/IfElseIns] or ConfigList.Length.
            string UserName = null;
            string Group = null;
            string Par = null;
            int PosLeft = 0;		//	坐标X
            int PosTop = 0;			//  坐标Y
            int Angle = 0;			//  角度
            bool outNote = false;			//  禁用标记
            IfElseIns newModule = null;
            for (; i < ConfigList.Length; i++)
            {
                String[] Config = ConfigList[i];
                // The object exists only once this row is seen, and the assignments after the loop
                // need it.
                if (Config[0] == "[IfElseIns]")
                {
                    newModule = new IfElseIns();
                    continue;
                }
                else if (Config[0] == "[/IfElseIns]")
                {
                    break;
                }
                else if (Config[0] == "[名称]")
                {
                    UserName = Config[1];
                }
                else if (Config[0] == "[分组]")
                {
                    Group = Config[1];
                }
                else if (Config[0] == "[禁用]")
                {
                    // Only the exact text True disables the instruction.
                    if (Config[1] == "True")
                    {
                        outNote = true;
                    }
                    else
                    {
                        outNote = false;
                    }
                }
                else if (Config[0] == "[参数]")
                {
                    // Rebuilds the space-separated parameter text from tokens 1 onward:
                    // {"[参数]","x","y"} gives "x y".
                    for (int a = 1; a < Config.Length; a++)
                    {
                        Par += Config[a];
                        if (a != Config.Length - 1)
                        {
                            Par += " ";
                        }
                    }
                }
                else if (Config[0] == "[角度]")
                {
                    Angle = int.Parse(Config[1]);
                }
                else if (Config[0] == "[坐标]")
                {
                    // A coordinate value is taken from the fourth token; an unknown axis is passed
                    // to ConfigError.
                    if (Config[1] == "X")
                    {
                        PosLeft = int.Parse(Config[3]);
                    }
                    else if (Config[1] == "Y")
                    {
                        PosTop = int.Parse(Config[3]);
                    }
                    else
                    {
                        ConfigError("<IfElseIns> 未知的坐标配置项: " + Config[1]);
                    }
                }
                else
                {
                    ConfigError("<IfElseIns> 未知的配置项: " + Config[0]);
                }
            }
            // The disabled flag is set before SetUserValue, and the instruction is then added to
            // the list.
            newModule.isNote = outNote;
            newModule.SetUserValue(UserName, Group, Par, PosLeft, PosTop, Angle);
            myModuleList.Add(newModule);
            return i;
        }

        /// <summary>
        /// 否则指令的配置
        /// </summary>
        /// <param name="myModuleList"></param>
        /// <param name="ConfigList"></param>
        /// <returns></returns>
        static int ElseInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            // Has no Par local: ElseIns blocks take no [参数] row, so one would go to ConfigError as
            // an unknown item.
            string UserName = null;
            string Group = null;
            int PosLeft = 0;		//	坐标X
            int PosTop = 0;			//  坐标Y
            int Angle = 0;			//  角度
            bool outNote = false;			//  禁用标记
            ElseIns newModule = null;
            for (; i < ConfigList.Length; i++)
            {
                String[] Config = ConfigList[i];
                // The ElseIns is created on its opening row; the fields after it fill the locals.
                if (Config[0] == "[ElseIns]")
                {
                    newModule = new ElseIns();
                    continue;
                }
                else if (Config[0] == "[/ElseIns]")
                {
                    break;
                }
                else if (Config[0] == "[名称]")
                {
                    UserName = Config[1];
                }
                else if (Config[0] == "[分组]")
                {
                    Group = Config[1];
                }
                else if (Config[0] == "[禁用]")
                {
                    // Only True marks it disabled.
                    if (Config[1] == "True")
                    {
                        outNote = true;
                    }
                    else
                    {
                        outNote = false;
                    }
                }
                else if (Config[0] == "[角度]")
                {
                    Angle = int.Parse(Config[1]);
                }
                else if (Config[0] == "[坐标]")
                {
                    // The axis comes from the second token and the value from the fourth.
                    if (Config[1] == "X")
                    {
                        PosLeft = int.Parse(Config[3]);
                    }
                    else if (Config[1] == "Y")
                    {
                        PosTop = int.Parse(Config[3]);
                    }
                    else
                    {
                        ConfigError("<ElseIns> 未知的坐标配置项: " + Config[1]);
                    }
                }
                else
                {
                    ConfigError("<ElseIns> 未知的配置项: " + Config[0]);
                }
            }
            newModule.isNote = outNote;
            // Uses the SetUserValue overload without a parameter string, since this block has
            // none.
            newModule.SetUserValue(UserName, Group, PosLeft, PosTop, Angle);
            myModuleList.Add(newModule);
            return i;
        }

        /// <summary>
        /// 条件结束的配置
        /// </summary>
        /// <param name="myModuleList"></param>
        /// <param name="ConfigList"></param>
        /// <returns></returns>
        static int CondiEndInsConfig(MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            // Reads a [CondiEndIns] block with the same fields as ElseInsConfig, and like it takes
            // no parameter text.
            string UserName = null;
            string Group = null;
            int PosLeft = 0;		//	坐标X
            int PosTop = 0;			//  坐标Y
            int Angle = 0;			//  角度
            bool outNote = false;			//  禁用标记
            CondiEndIns newModule = null;
            for (; i < ConfigList.Length; i++)
            {
                String[] Config = ConfigList[i];
                // The object is created when the opening row is met.
                if (Config[0] == "[CondiEndIns]")
                {
                    newModule = new CondiEndIns();
                    continue;
                }
                else if (Config[0] == "[/CondiEndIns]")
                {
                    break;
                }
                else if (Config[0] == "[名称]")
                {
                    UserName = Config[1];
                }
                else if (Config[0] == "[分组]")
                {
                    Group = Config[1];
                }
                else if (Config[0] == "[禁用]")
                {
                    // The flag is true only for the exact text True.
                    if (Config[1] == "True")
                    {
                        outNote = true;
                    }
                    else
                    {
                        outNote = false;
                    }
                }
                else if (Config[0] == "[角度]")
                {
                    Angle = int.Parse(Config[1]);
                }
                else if (Config[0] == "[坐标]")
                {
                    // X and Y values are read from the fourth token.
                    if (Config[1] == "X")
                    {
                        PosLeft = int.Parse(Config[3]);
                    }
                    else if (Config[1] == "Y")
                    {
                        PosTop = int.Parse(Config[3]);
                    }
                    else
                    {
                        ConfigError("<CondiEndIns> 未知的坐标配置项: " + Config[1]);
                    }
                }
                else
                {
                    ConfigError("<CondiEndIns> 未知的配置项: " + Config[0]);
                }
            }
            newModule.isNote = outNote;
            // Name, group, position and angle are applied, the end marker is listed, and the index
            // of the closing row is returned.
            newModule.SetUserValue(UserName, Group, PosLeft, PosTop, Angle);
            myModuleList.Add(newModule);
            return i;
        }

        #endregion

        /// <summary>
        /// 一般模块的配置
        /// </summary>
        /// <param name="vGPanel"></param>
        /// <param name="myModuleList"></param>
        /// <param name="ConfigList"></param>
        /// <returns></returns>
        static int ModuleConfig(ImagePanel vGPanel, MyObjectList myModuleList, string[][] ConfigList, int i)
        {
            // Reads a [组件] ... [组件结束] block. Unlike the condition readers, the object comes from
            // the [组件路径] row, which loads the module definition from disk. Rows that touch
            // newModule (events, interfaces, parameters, simulation values) need that row earlier
            // in the block.
            string UserName = null;
            string Group = null;
            string Lang = null;
            string PackL = null;      //MotherBoard封装
            int PosLeft = 0;		//	坐标X
            int PosTop = 0;			//  坐标Y
            // -1 means no size was given, so the loaded module's own width and height are only
            // overridden when a row sets them.
            int Width = -1;          //  组件宽度
            int Height = -1;         //  组件高度
            int Angle = 0;			//  角度
            bool VMir = false;
            HardModule newModule = null;
            string loadFilePath = null;
            string Text = null;
            string ExtendValue = null;
            string ExtendValue1 = null;
            // Color.Empty and a null font likewise mean the module keeps its own colours and font.
            System.Drawing.Color BackC = Color.Empty;
            System.Drawing.Color FrameC = Color.Empty;
            System.Drawing.Color TextC = Color.Empty;
            System.Drawing.Font vFont = null;
            #region 读取配置文件
            for (; i < ConfigList.Length; i++)
            {
                String[] Config = ConfigList[i];
                // The opening row carries no data; the object is created later by the path row.
                if (Config[0] == "[组件]")
                {
                    continue;
                }
                else if (Config[0] == "[组件结束]")
                {
                    break;
                }
                else if (Config[0] == "[组件路径]")
                {
                    string fileP = null;
                    // Tokens from the third onward are rejoined with spaces to rebuild a path that
                    // contained spaces; the second token names the base directory.
                    for (int a = 2; a < Config.Length; a++)
                    {
                        fileP += Config[a];
                        if (a != Config.Length - 1)
                        {
                            fileP += " ";
                        }
                    }
                    bool isuser = false;
                    // CurrentDir selects a user-path module. The flag goes to VersionSwitch.Switch
                    // and to loading, and is kept as isUserPathMod.
                    if (Config[1] == "CurrentDir")
                    {
                        isuser = true;
                    }		//用户路径模块
                    loadFilePath = VersionSwitch.Switch(fileP, isuser);
                    // If the mapped path is null or no such file exists, a warning is shown and
                    // the block is skipped. The inner loop moves i to the [组件结束] row and returns
                    // it, so no module is added.
                    if (loadFilePath == null || !System.IO.File.Exists(loadFilePath))
                    {	//兼容处理1
                        Warning.BUG("<ModuleConfig> 不存在的文件: " + loadFilePath + "\n系统打开文件时遇到了一个问题, 文件中用到了一个过时或不存在的模块 一般每种过时模块都会有对应的新版模块, 可直接删除替换即可.");
                        for (i++; i < ConfigList.Length; i++)
                        {
                            Config = ConfigList[i];
                            if (Config[0] == "[组件结束]")
                            {
                                return i;
                            }
                        }
                    }
                    // GetModuleFromMacroFileLoad catches its own exceptions and returns null,
                    // which is handled here the same way: skip to the end row and return without
                    // adding anything.
                    newModule = GetModuleFromMacroFileLoad(loadFilePath, isuser);
                    if (newModule == null)
                    {
                        for (i++; i < ConfigList.Length; i++)
                        {
                            if (ConfigList[i][0] == "[组件结束]")
                            {
                                return i;
                            }
                        }
                        // Reached only when no end row follows, with i equal to ConfigList.Length.
                        return i;
                    }
                    newModule.isUserPathMod = isuser;
                }
                else if (Config[0] == "[名称]")
                {
                    // In PasteMode the name comes from PasteName, given the panel, list, module
                    // and current row, instead of the stored text.
                    UserName = PasteMode ? PasteName(vGPanel, myModuleList, newModule, ConfigList, i) : Config[1];
                }
                else if (Config[0] == "[分组]")
                {
                    Group = Config[1];
                }
                else if (Config[0] == "[语言]")
                {
                    Lang = Config[1];
                }
                else if (Config[0] == "[封包]")
                {
                    PackL = Config[1];
                }
                else if (Config[0] == "[文字]")
                {
                    // Blanking the tag and joining with spaces leaves one leading space, which
                    // Remove(0, 1) drops: {"[文字]","a","b"} becomes " a b" and then "a b". This
                    // also writes "" into the shared ConfigList row.
                    Config[0] = "";
                    Text = string.Join(" ", Config).Remove(0, 1);
                }
                else if (Config[0] == "[扩展参数]")
                {
                    // Same rejoin as the text row, so extended values keep their inner spaces.
                    Config[0] = "";
                    ExtendValue = string.Join(" ", Config).Remove(0, 1);
                }
                else if (Config[0] == "[扩展参数1]")
                {
                    Config[0] = "";
                    ExtendValue1 = string.Join(" ", Config).Remove(0, 1);
                }
                else if (Config[0] == "[背景颜色]")
                {
                    // Colours are stored as a signed ARGB integer and rebuilt with Color.FromArgb;
                    // for example -16777216 is opaque black.
                    BackC = Color.FromArgb(int.Parse(Config[1]));
                }
                else if (Config[0] == "[边框颜色]")
                {
                    FrameC = Color.FromArgb(int.Parse(Config[1]));
                }
                else if (Config[0] == "[文字颜色]")
                {
                    TextC = Color.FromArgb(int.Parse(Config[1]));
                }
                else if (Config[0] == "[字体]")
                {
                    Config[0] = "";
                    string fontS = string.Join(" ", Config).Remove(0, 1);
                    // Common.GetFontFromString parses the font text, and Height becomes the
                    // measured height of "0" in that font via GUIset.mg. A [尺寸] Height row after
                    // this one replaces that value, and one before it is replaced.
                    vFont = Common.GetFontFromString(fontS);
                    Height = (int)GUIset.mg.MeasureString("0", vFont).Height;
                }
                else if (Config[0] == "[坐标]")
                {
                    if (Config[1] == "X")
                    {
                        PosLeft = int.Parse(Config[3]);
                    }
                    else if (Config[1] == "Y")
                    {
                        PosTop = int.Parse(Config[3]);
                    }
                    else
                    {
                        Warning.BUG("<ModuleConfig> 未知的坐标配置项: " + Config[1]);
                    }
                }
                else if (Config[0] == "[尺寸]")
                {
                    // Width and Height rows read their number from the fourth token; other names
                    // are reported through Warning.BUG.
                    if (Config[1] == "Width")
                    {
                        Width = int.Parse(Config[3]);
                    }
                    else if (Config[1] == "Height")
                    {
                        Height = int.Parse(Config[3]);
                    }
                    else
                    {
                        Warning.BUG("<ModuleConfig> 未知的尺寸配置项: " + Config[1]);
                    }
                }
                else if (Config[0] == "[角度]")
                {
                    Angle = int.Parse(Config[1]);
                }
                else if (Config[0] == "[翻转]")
                {
                    // Mirroring is on only for the exact text True.
                    VMir = Config[1] == "True";
                }
                else if (Config[0] == "[事件]")
                {
                    // The event name is the second token and the linked target the fourth.
                    string ev = Config[1];
                    string link = Config[3];
                    // A target containing _系统空闲时 or _系统启动时 has that part rewritten to _反复执行 or
                    // _初始化 before it is stored.
                    if (link.IndexOf("_系统空闲时") != -1)
                    {	//无人触发时
                        link = link.Replace("_系统空闲时", "_反复执行");
                    }
                    if (link.IndexOf("_系统启动时") != -1)
                    {	//上电初始化
                        link = link.Replace("_系统启动时", "_初始化");
                    }
                    // The target goes into column 0 of the first EventList entry whose column 2
                    // equals the event name. An event with no match changes nothing here, but it
                    // still gets an ELNote.
                    for (int a = 0; a < newModule.EventList.Length; a++)
                    {
                        if (newModule.EventList[a][2] == ev)
                        {
                            newModule.EventList[a][0] = link;
                            break;
                        }
                    }
                    // The note uses UserName as read so far, so a [名称] row later in the block is
                    // not reflected in it.
                    ELNote text = new ELNote(UserName, ev, link);
                    vGPanel.EL.Add(text);
                }
                else if (Config[0] == "[接口]")
                {
                    string inter = Config[1];
                    // The binding goes into column 0 of the first LinkInterfaceList entry whose
                    // column 2 matches, and the search stops there.
                    for (int a = 0; a < newModule.LinkInterfaceList.Length; a++)
                    {
                        if (newModule.LinkInterfaceList[a][2] == inter)
                        {
                            newModule.LinkInterfaceList[a][0] = Config[3];
                            break;
                        }
                    }

                }
                else if (Config[0] == "[参数]")
                {
                    string inter = Config[1];
                    string value2 = Config[3];
                    // There is no break here: every VarList entry whose column 2 equals the name
                    // gets the value, so duplicates are all set.
                    for (int a = 0; a < newModule.VarList.Length; a++)
                    {
                        if (newModule.VarList[a][2] == inter)
                        {
                            newModule.VarList[a][0] = value2;
                        }
                    }
                }
                else if (Config[0] == "[仿真]")
                {
                    // Config[1] is a comma list of midX, midY and angle, optionally followed by
                    // visible, width and height. For example "10,20,90,True" sets the first four
                    // values and leaves the size alone.
                    string simValue = Config[1];
                    if (simValue != null)
                    {
                        newModule.ExistSimValue = true;
                        string[] simValueList = simValue.Split(',');
                        newModule.SimMidX = float.Parse(simValueList[0]);
                        newModule.SimMidY = float.Parse(simValueList[1]);
                        newModule.SimAngle = float.Parse(simValueList[2]);
                        // Visibility is true only for the exact text True in the fourth field.
                        if (simValueList.Length >= 4)
                        {
                            newModule.SimVisible = (simValueList[3] == "True");
                        }
                        if (simValueList.Length >= 5)
                        {
                            newModule.SimWidth = float.Parse(simValueList[4]);
                            newModule.SimHeight = float.Parse(simValueList[5]);
                        }
                    }
                }
                else if (Config[0] == "[S_Image]")
                {
                    newModule.ExistSimValue = true;
                    string s_img = null;
                    // Tokens after the tag are rejoined with spaces to rebuild the sprite image
                    // path.
                    for (int a = 1; a < Config.Length; a++)
                    {
                        s_img += Config[a];
                        if (a != Config.Length - 1)
                        {
                            s_img += " ";
                        }
                    }
                    newModule.SpriteFilePath = s_img;
                }
                else if (Config[0] == "[S_Value]")
                {
                    newModule.ExistSimValue = true;
                    // Comma fields x, y and angle, plus an optional fourth field for the image
                    // index.
                    string[] v_img = Config[1].Split(',');
                    newModule.SimRolX = float.Parse(v_img[0]);
                    newModule.SimRolY = float.Parse(v_img[1]);
                    newModule.SimimgAngle = float.Parse(v_img[2]);
                    if (v_img.Length > 3)
                    {
                        newModule.ImgIndex = int.Parse(v_img[3]);
                    }
                }
                else if (Config[0] == "[S_NotHit]")
                {
                    newModule.ExistSimValue = true;
                    newModule.NotHitList = Config[1];
                }
                else if (Config[0] == "[仿真M]")
                {
                    newModule.ExistSimValue = true;
                    // Four comma fields: a pin-swap flag (exact True), then start power, slow-down
                    // and inertia as integers.
                    string[] v_img = Config[1].Split(',');
                    newModule.SimSwapPin = v_img[0] == "True";
                    newModule.SimStartPower = int.Parse(v_img[1]);
                    newModule.SimSpeedDown = int.Parse(v_img[2]);
                    newModule.SimInertia = int.Parse(v_img[3]);
                }
                else if (Config[0] == "[键值]")
                {
                    // Key bindings are applied only when a module was already loaded; with no
                    // earlier path row, this row is dropped.
                    string[] v_img = Config[1].Split(',');
                    if (newModule != null)
                    {
                        newModule.SetBindKeyList(v_img);
                    }
                }
                else
                {
                    ConfigError("<ModuleConfig> 未知的配置项: " + Config[0]);
                }
            }
            #endregion
            // A block that never produced a module adds nothing, and i is returned as the loop
            // left it.
            if (newModule == null)
            {
                return i;
            }
            // Position, angle and mirroring are applied before the size overrides below.
            newModule.SetUserValue(UserName, Group, Lang, PosLeft, PosTop, Angle,VMir);
            if (Width != -1)
            {
                newModule.Width = Width;
            }
            if (Height != -1)
            {
                newModule.Height = Height;
            }
            // PackL is a comma list and is kept whole as PackOwner. A first field of hid sets
            // PackHid and CanFloat, and a second field of SYS_OPEN_MPORT sets PackOpenMPort.
            if (PackL != null)
            {
                newModule.PackOwner = PackL;
                string[] PackLs = PackL.Split(',');
                if (PackLs[0] == "hid")
                {
                    newModule.PackHid = true;
                    newModule.CanFloat = true;
                }

                if (PackLs.Length >= 2)
                {
                    if (PackLs[1] == "SYS_OPEN_MPORT")
                    {
                        newModule.PackOpenMPort = true;
                    }
                }
            }
            // Modules whose ImageName is SYS_PADSHAP can float whatever their pack says.
            if (newModule.ImageName == "SYS_PADSHAP")
            {
                newModule.CanFloat = true;
            }
            // Each saved style value replaces the module's own only when it was present in the
            // block.
            if (BackC != Color.Empty)
            {
                newModule.BackColor = BackC;
            }
            if (FrameC != Color.Empty)
            {
                newModule.FrameColor = FrameC;
            }
            if (TextC != Color.Empty)
            {
                newModule.ForeColor = TextC;
            }
            if (vFont != null)
            {
                newModule.TextFont = vFont;
            }
            if (Text != null)
            {
                newModule.Text = Text;
            }
            if (ExtendValue != null)
            {
                newModule.ExtendValue = ExtendValue;
            }
            if (ExtendValue1 != null)
            {
                newModule.ExtendValue1 = ExtendValue1;
            }
            // Client modules are wrapped in a UIModule before being listed. Other modules are
            // added directly, except SYS_Arduino ones, which go through Addmbb.
            if (newModule.isClientModule)
            {
                UIModule newUIModule = new UIModule(newModule);
                myModuleList.Add(newUIModule);
            }
            else
            {
                if (newModule.ImageName == "SYS_Arduino")
                {	//兼容处理1
                    myModuleList.Addmbb(newModule);
                }
                else
                {
                    myModuleList.Add(newModule);
                }
            }
            return i;
        }

        /// <summary>
        /// 错误提示
        /// </summary>
        /// <param name="Mes"></param>
        static void ConfigError(string Mes)
        {
            // Prefixes the message with advice to open the file in the newest release of the
            // program, and reports it through Warning.BUG.
            Warning.BUG("遇到未知条目，建议您在官网下载最新版软件打开此文件：" + Mes);
        }

        /// <summary>
        /// 加载一个模块A文件
        /// 0.553版本开始直接可以加载组件文件A 而不是模块驱动文件B
        /// M:\VirtualLab\ModLib\ALU74181\ALU74181.A
        /// </summary>
        /// <param name="FilePath"></param>	//可能是A 也可能是B  如果是A那么包应该存在于ModLib下，与抽象文件同名的文件夹中
        /// <returns></returns>
        public static HardModule GetModuleFromMacroFileLoad(string FilePath,bool isuser)
        {
            // Picks the reader by extension: a path ending in .B is read directly as a driver, and
            // anything else is read as a module file plus its driver. The check is case-sensitive.
            // Any exception from either reader is reported and turned into null.
            try
            {
                if (FilePath.EndsWith(".B"))
                {
                    return GetModuleFromMacroFileBase(null, FilePath, null, isuser);	//改后兼容
                }
                else
                {
                    return GetModuleFromModuleFile(FilePath,isuser);	//改后
                }
            }
            catch (Exception ex)
            {
                Warning.BUG("<GetModuleFromMacroFileLoad> 解析异常: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 仅供临时加载模块使用
        /// 工作台开启旧工程文件 遇到批量删除临时加载的模块删除时使用
        /// 兼容层
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        public static HardModule GetModuleFromMacroFile(string FilePath)
        {
            // Same dispatch as GetModuleFromMacroFileLoad, but always with isuser false, so paths
            // are resolved and recorded against OS.ModuleLibPath.
            try
            {
                if (FilePath.EndsWith(".B"))
                {
                    return GetModuleFromMacroFileBase(null, FilePath, null, false);	//改后兼容
                }
                else
                {
                    return GetModuleFromModuleFile(FilePath,false);	//改后
                }
            }
            catch (Exception ex)
            {
                Warning.BUG("<GetModuleFromMacroFile> 解析异常: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 兼容层
        /// </summary>
        /// <param name="RealPath"></param>
        /// <param name="FilePath"></param>
        /// <param name="cModule"></param>
        /// <returns></returns>
        static HardModule GetModuleFromMacroFileBase(string RealPath, string FilePath, HardModule cModule, bool isuser)
        {
            // Parses driver text into a HardModule. RealPath is the module file the driver belongs
            // to, or null for a lone .B. When cModule is null, a [组件文件] row must create it before
            // [S_Image] rows and the assignments after the loop.
            string[] NameList = null;
            string[] LanguageList = null;
            string IncPackFilePath = null;

            // Records the driver path relative to its base, prefixed with the base name. If
            // OS.ModuleLibPath were L\ and FilePath were L\m\d.B, the result is "ModuleLib m\d.B";
            // with isuser, the length of G.ccode.FilePath is removed instead and the prefix is
            // CurrentDir.
            if (isuser)
            {
                IncPackFilePath ="CurrentDir "+ FilePath.Remove(0, G.ccode.FilePath.Length);
            }
            else
            {
                IncPackFilePath = "ModuleLib " + FilePath.Remove(0, OS.ModuleLibPath.Length);
            }
            string str = null;
            try
            {
                // A failed open is reported with both paths, and str then stays null for the steps
                // below.
                str = VIO.OpenTextFile(FilePath);  //打开.B
            }
            catch
            {
                Warning.BUG(RealPath + " - 驱动路径不存在:" + FilePath);
            }

            // When the module file brought its own ConfigList, that list and the driver text go
            // through HModCommon.GetMes, and the returned text is what gets parsed.
            if (cModule != null && cModule.ConfigList != null)
            {	//此处添加默认类型的处理
                str = HModCommon.GetMes(cModule.ConfigList, str);
            }
            int Len = 0;
            string[][] Elements = null;
            string[] ResourceList = null;
            string[] UIModuleEXList = null;
            ModuleMessage[] mm = null;
            string CommonFile = null;
            int simType = 0;
            string PartList = "";
            string modSN = "";
            string pyValue = "";
            // GetConfigFromText turns the text into token rows, and each case below is keyed on a
            // row's first token.
            string[][] ConfigList = GetConfigFromText(str);
            for (int i = 0; i < ConfigList.Length; i++)
            {
                switch (ConfigList[i][0])
                {
                    case "[组件文件]":
                        // The component file is named relative to the driver's folder: for
                        // FilePath x\y\d.B and the row {"[组件文件]","m.A"}, the module is built from
                        // x\y\m.A. This replaces any cModule passed in.
                        string currPath = FilePath.Remove(FilePath.LastIndexOf(OS.PATH_S) + 1);
                        cModule = new HardModule(currPath + ConfigList[i][1]);
                        break;
                    case "[公共引用]":
                        CommonFile = ConfigList[i][1];
                        break;
                    case "[实物图片]":
                        PartList = ConfigList[i][1];
                        // Each image name is switched from .png to .jpg and given a leading a:
                        // "p1.png,p2.png" becomes "ap1.jpg,ap2.jpg". Only the first entry is
                        // checked for an existing a.
                        PartList = PartList.Replace(".png", ".jpg");
                        if (PartList != "" && !PartList.StartsWith("a"))
                        {
                            PartList = "a" + PartList.Replace(",", ",a");
                        }
                        break;
                    case "[组件名称]":
                        NameList = ConfigList[i];
                        break;
                    case "[模块型号]":
                        modSN = ConfigList[i][1];
                        break;
                    case "[资源占用]":
                        ConfigList[i][0] = "";
                        // With the tag blanked, the join starts with a comma that Trim removes:
                        // {"","r1","r2"} becomes ",r1,r2" and then {"r1","r2"}.
                        string res = string.Join(",", ConfigList[i]).Trim(',');
                        ResourceList = res.Split(',');
                        break;
                    case "[py参数]":
                        pyValue = ConfigList[i][1];
                        break;
                    case "[控件属性]":
                        UIModuleEXList = ConfigList[i][1].Split(',');
                        break;
                    case "[仿真类型]":
                        simType = int.Parse(ConfigList[i][1]);
                        break;
                    case "[S_Image]":	//仿真场景中的角色图片 (和工程的 [S_Image] 一样)
                        cModule.ExistSimValue = true;
                        // Joins every token after the tag with spaces, rebuilding a sprite path
                        // that contained spaces.
                        cModule.SpriteFilePath = string.Join(" ", ConfigList[i], 1, ConfigList[i].Length - 1);
                        break;
                    case "[语言列表]":	//解析后立即Load先前的MM然后存放起来
                        // origPath is FilePath without its extension, so x\y\d.B gives x\y\d, and
                        // LoadExtendFile looks inside that folder. The row still holds the tag in
                        // column 0, which LoadExtendFile skips.
                        string origPath = FilePath.Remove(FilePath.LastIndexOf("."));
                        mm = LoadExtendFile(origPath, ConfigList[i]);
                        // Nulling the tag makes the join start with a space that TrimStart
                        // removes: {null,"p","q"} becomes " p q" and then {"p","q"}.
                        ConfigList[i][0] = null;
                        string[] la = (string.Join(" ", ConfigList[i]).TrimStart(' ')).Split(' ');
                        LanguageList = la;
                        // Elements is sized to ConfigList.Length - 1, enough for every other row.
                        // Element rows are only stored after this row has created it, and Len
                        // counts the filled slots.
                        Elements = new string[ConfigList.Length - 1][];
                        break;
                    case "[元素子项]":
                        // The row is rejoined and split again on single spaces. Column 0 is still
                        // the tag, column 1 the element kind and column 2 its name.
                        string[] elelem = (string.Join(" ", ConfigList[i])).Split(' ');
                        Elements[Len] = elelem;
                        Len++;
                        break;
                    default:
                        Warning.BUG("<ModuleConfig> 未知的配置项: " + ConfigList[i][0]);
                        break;
                }
            }
            cModule.ResourceList = ResourceList;	//v0.4.2
            cModule.UIModuleEXList = UIModuleEXList;
            cModule.CommonRefFile = CommonFile;
            // A ChipType already set by the module file wins, and the driver's [模块型号] only fills
            // an empty one.
            if (cModule.ChipType == "")
            {
                cModule.ChipType = modSN;
            }
            cModule.PyValue = pyValue;

            // An image list from the module file takes precedence over the driver's [实物图片] list.
            if (cModule.ImageList == null || cModule.ImageList == "")
            {
                cModule.ModuleImageList = PartList;
            }
            else
            {
                cModule.ModuleImageList = cModule.ImageList;
            }

            // When the module file gives a UserName, its second comma field replaces column 3 of
            // NameList and the name in the second language's message. For example "a,b" puts "b"
            // in both.
            if (cModule.UserName != null &&  cModule.UserName != "")
            {
                NameList[3] = cModule.UserName.Split(',')[1];
                mm[1].UserName = NameList[3];
            }
            cModule.SimulateType = simType;
            // Copies only the Len filled rows. The row arrays are shared rather than cloned, so
            // the column edits below also show in ElementList.
            cModule.ElementList = new string[Len][];
            for (int i = 0; i < Len; i++)
            {
                cModule.ElementList[i] = Elements[i];
            }
            int intCnt = 0;
            // Interface elements are rows whose kind starts with interface_. The temporary array
            // has room for all Len rows and is trimmed to intCnt below.
            string[][] tmpInterface = new string[Len][];	//定义部分存在误差 可能存在更多数量
            for (int i = 0; i < Len; i++)
            {
                if (Elements[i][1].StartsWith("interface_"))
                {
                    tmpInterface[intCnt] = Elements[i];
                    intCnt++;
                }
            }
            cModule.InterfaceList = new string[intCnt][];
            for (int i = 0; i < intCnt; i++)
            {
                cModule.InterfaceList[i] = tmpInterface[i];
            }

            //联通接口
            int LLinkCnt = 0;
            string[][] tmpLinkInterface = new string[Len][];
            for (int i = 0; i < Len; i++)
            {
                if (Elements[i][1].StartsWith("linkinterface_"))
                {
                    tmpLinkInterface[LLinkCnt] = Elements[i];
                    // Column 0 is cleared to hold the binding that ModuleConfig writes from a
                    // saved [接口] row; the shared row means ElementList sees the cleared slot too.
                    tmpLinkInterface[LLinkCnt][0] = "";
                    LLinkCnt++;
                }
            }
            cModule.LinkInterfaceList = new string[LLinkCnt][];
            for (int i = 0; i < LLinkCnt; i++)
            {
                cModule.LinkInterfaceList[i] = tmpLinkInterface[i];
            }

            int eventCnt = 0;
            string[][] tmpEvent = new string[Len][];
            for (int i = 0; i < Len; i++)
            {
                // Event elements need the kind to be exactly event, and their column 0 is cleared
                // to receive the linked target.
                if (Elements[i][1] == "event")
                {
                    tmpEvent[eventCnt] = Elements[i];
                    tmpEvent[eventCnt][0] = "";
                    eventCnt++;
                }
            }
            cModule.EventList = new string[eventCnt][];
            for (int i = 0; i < eventCnt; i++)
            {
                cModule.EventList[i] = tmpEvent[i];
            }
            //联通变量
            int LLinkVarCnt = 0;
            string[][] tmpLinkVar = new string[Len][];	//定义部分存在误差 可能存在更多数量
            for (int i = 0; i < Len; i++)
            {
                // Both linkconst_ and linkvar_ rows become VarList entries, and column 0 later
                // holds the saved value.
                if (Elements[i][1].StartsWith("linkconst_") || Elements[i][1].StartsWith("linkvar_"))
                {
                    tmpLinkVar[LLinkVarCnt] = Elements[i];
                    tmpLinkVar[LLinkVarCnt][0] = "";
                    LLinkVarCnt++;
                }
            }
            cModule.VarList = new string[LLinkVarCnt][];
            for (int i = 0; i < LLinkVarCnt; i++)
            {
                cModule.VarList[i] = tmpLinkVar[i];
            }

            // The language messages, name row and language list are attached as parsed.
            cModule.mm = mm;
            cModule.IncPackFilePath = IncPackFilePath;
            cModule.NameList = NameList;
            cModule.LanguageList = LanguageList;
            // MacroFilePath and BasePath come from the module file when there is one, and from the
            // driver otherwise. BasePath keeps the trailing separator, so x\y\m.A gives x\y\.
            if (RealPath != null)
            {
                cModule.MacroFilePath = RealPath;
                cModule.BasePath = RealPath.Remove(RealPath.LastIndexOf(OS.PATH_S) + 1);
            }
            else
            {
                cModule.MacroFilePath = FilePath;
                cModule.BasePath = FilePath.Remove(FilePath.LastIndexOf(OS.PATH_S) + 1);
            }
            // The Python driver path is fixed under BasePath.
            cModule.PyFilePath = cModule.BasePath + @"driver\Pack.py";
            // Same prefix scheme as IncPackFilePath, applied to MacroFilePath.
            if (isuser)
            {
                cModule.MacroFilePathPart = "CurrentDir "+cModule.MacroFilePath.Remove(0, G.ccode.FilePath.Length);
            }
            else
            {
                cModule.MacroFilePathPart ="ModuleLib "+ cModule.MacroFilePath.Remove(0, OS.ModuleLibPath.Length);
            }
            // Keeps the relative driver path up to and including its last separator.
            cModule.IncBasePath = IncPackFilePath.Remove(IncPackFilePath.LastIndexOf(OS.PATH_S) + 1);
            // Called only after every table and path above has been assigned.
            cModule.CreateIPortList();
            // A missing [组件名称] row is reported, but the module is still returned.
            if (NameList == null)
            {	//兼容处理1
                Warning.BUG("组件包封装的格式不对,未发现组件名称项:\n" + FilePath);
            }
            return cModule;
        }
        
        /// <summary>
        /// 兼容层
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        static HardModule GetModuleFromModuleFile(string FilePath, bool isuser)
        {
            // Builds the module from the module file, then reads its driver from DriverFilePath
            // joined to G.ccode.FilePath or OS.ModuleLibPath. GetModuleFromMacroFileBase fills
            // cModule in place, so its return value is not needed here.
            HardModule cModule = new HardModule(FilePath);
            if (isuser)
            {
                GetModuleFromMacroFileBase(FilePath, G.ccode.FilePath + cModule.DriverFilePath, cModule, isuser);
            }
            else
            {
                GetModuleFromMacroFileBase(FilePath, OS.ModuleLibPath + cModule.DriverFilePath, cModule, isuser);
            }
            return cModule;
        }

        /// <summary>
        /// 加载扩展语言
        /// 遍历语言列表中第一项之后的每种语言, 读取对应的扩展文件
        /// </summary>
        /// <param name="Folder"></param>	//扩展文件路径
        /// <param name="LanguageList"></param>
        /// <returns></returns>
        public static ModuleMessage[] LoadExtendFile(string Folder, string[] LanguageList)
        {
            // Entry 0 of LanguageList is skipped, and entry i fills slot i-1. For {tag,"p","q"}
            // under folder F, it reads F\extend_p.txt into slot 0 and F\extend_q.txt into slot 1.
            // A missing file leaves its slot null.
            string[] EXFilePathList = new string[LanguageList.Length - 1];
            ModuleMessage[] EXModuleMessageList = new ModuleMessage[LanguageList.Length - 1];
            for (int i = 1; i < LanguageList.Length; i++)
            {
                string FilePath = Folder + OS.PATH_S + "extend_" + LanguageList[i] + ".txt";
                if (!System.IO.File.Exists(FilePath))
                {
                    continue;
                }
                string Mes = VIO.OpenTextFile(FilePath);	//打开扩展语言文件
                EXModuleMessageList[i-1] = new ModuleMessage();
                EXModuleMessageList[i-1].Language = LanguageList[i];
                
                ParseExtendMes(Mes, EXModuleMessageList[i - 1]);	//解析扩展文件
            }
            return EXModuleMessageList;
        }

        /// <summary>
        /// 解析API文本 单个语言
        /// </summary>
        /// <param name="Mes"></param>	//文本字符串
        /// <param name="mm"></param>	//API存放
        public static void ParseExtendMes(string Mes, ModuleMessage mm)	//解析单个扩展文件
        {
            // Splits on '\n' only, so lines from CRLF text keep a trailing '\r'; the StartsWith
            // checks below are not affected by it.
            string[] MesLineList = Mes.Split('\n');	//折叠每行为一个本文
            string ModuleSummary = "";	//模块描述
            string ModuleName = "";		//模块名称 低优先级
            // Members are gathered in a fixed array of 100, and the filled part is copied into an
            // exactly sized array at the end.
            MemberMes[] mml = new MemberMes[100];	//用户帮助（临时分配）
            int MMLLen = 0;	//实际用户帮助成员数
            for (int i = 0; i < MesLineList.Length; i++)
            {
                // The lines between <module> and </module> form the summary, joined with '\n' and
                // with the final newline trimmed. i then jumps to the closing line.
                if (MesLineList[i].StartsWith("<module>"))
                {	//{  模块描述
                    for (int j = i + 1; j < MesLineList.Length; j++)
                    {
                        if (MesLineList[j].StartsWith("</module>"))
                        {
                            i = j;
                            ModuleSummary = ModuleSummary.TrimEnd('\n');
                            break;
                        }
                        ModuleSummary += MesLineList[j] + "\n";
                    }
                }   //}

                if (MesLineList[i].StartsWith("<name>"))
                {	//{	模块名称
                    // Drops the line's last character and splits on spaces, so token 1 is the
                    // inner name and token 2 the user name. For "<name> k K\r", this gives k and
                    // K.
                    string[] Name = (MesLineList[i].Remove(MesLineList[i].Length - 1)).Split(' ');
                    string InnerModuleName = Name[1];
                    string UserModuleName = Name[2];
                    mm.InnerName = InnerModuleName;
                    mm.UserName = UserModuleName;
                    for (int j = i + 1; j < MesLineList.Length; j++)
                    {
                        if (MesLineList[j].StartsWith("</name>"))
                        {
                            i = j;
                            ModuleName = ModuleName.TrimEnd('\n');
                            // Non-empty text inside the name block replaces the summary gathered
                            // so far.
                            if (ModuleName != "")
                            {
                                ModuleSummary = ModuleName;
                            }
                            break;
                        }
                        ModuleName += MesLineList[j] + "\n";
                    }
                }   //}
                else if (MesLineList[i].StartsWith("<member>"))
                {	//{0.1.22	成员描述
                    // Two tokens mean an inner name only. Otherwise token 1 is the type, token 2
                    // the inner name, and the rest rejoined with spaces is the user name.
                    // "<member> int f my f\r" gives int, f and "my f".
                    string[] MemberNameList = (MesLineList[i].Remove(MesLineList[i].Length - 1)).Split(' ');	//折叠为单词
                    string MemberType = "";
                    string MemberInnerName = "";	//成员内置名称
                    string MemberUserName = "";		//成员用户名称
                    if (MemberNameList.Length == 2)
                    {
                        MemberInnerName = MemberNameList[1];
                    }
                    else
                    {
                        MemberType = MemberNameList[1];
                        MemberInnerName = MemberNameList[2];
                        for (int j = 3; j < MemberNameList.Length; j++)
                        {
                            MemberUserName += MemberNameList[j] + " ";
                        }
                        MemberUserName = MemberUserName.TrimEnd(' ');
                    }

                    mml[MMLLen] = new MemberMes();
                    mml[MMLLen].InnerName = MemberInnerName;
                    mml[MMLLen].UserName = MemberUserName;
                    mml[MMLLen].Type = MemberType;
                    string Mes1 = "";
                    // The member's text runs until </member>, joined with '\n' and trimmed at the
                    // end, and i moves to that closing line.
                    for (int j = i + 1; j < MesLineList.Length; j++)
                    {
                        if (MesLineList[j].StartsWith("</member>"))
                        {
                            i = j;
                            Mes1 = Mes1.TrimEnd('\n');
                            break;
                        }
                        Mes1 += MesLineList[j] + "\n";
                    }
                    mml[MMLLen].Mes = Mes1;
                    MMLLen++;
                }   //}
            }

            // Only the MMLLen members actually parsed are kept.
            mm.MemberMesList = new MemberMes[MMLLen];
            for (int i = 0; i < MMLLen; i++)
            {
                mm.MemberMesList[i] = mml[i];
            }
            // The summary stored is the <module> text, or the non-empty <name> block text when
            // that replaced it.
            mm.ModuleMes = ModuleSummary;	//复制模块描述
        }
    }
}
