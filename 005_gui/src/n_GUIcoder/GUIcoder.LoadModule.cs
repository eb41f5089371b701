/*
 * Reads a module file holding a serialized string followed by an image, and turns the
 * configuration block inside that string into values handed back through ref parameters: names,
 * paths, flags, a size, and arrays of wire ports and bus ports. GetConfigFromText cuts the text
 * into item arrays that LoadModule then matches by their first element. ModuleFileBinder limits
 * what the deserializer may build to strings and images. CodeSplit separately divides C source at
 * a marker line. The static fields hold code generation settings and error state for the rest of
 * the class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using n_MyObject;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization;
using System.IO;
using n_Debug;
using n_ImagePanel;
using n_GUIset;
using System.Windows.Forms;
using n_OS;
using n_Language;
using n_UserModule;


namespace n_GUIcoder
{
    public static partial class GUIcoder
    {
        public static GUIcoder.SetLoadProgress mySetLoadProgress;
        public static bool isVmProgram;
        public static bool isClientProgram;

        public static bool DebugOpen = false;
        public static bool DebugOpenSet;
        private static string DebugUART_ID;

        public static string cputype1 = "CPU2"; //选用的CPU类型
        public static bool isVCC3_3 = false; //默认情况为5V供电

        private static MyObject[] ControlList; //将图形界面的所有控件用数组保存着
        private static int ControlNumber; //控件的总数

        public static bool isPyMode;

        public static string DefineCode; //保存图形界面部分的 define 语句

        private static string InitCode; //保存图形界面部分的总的初始化语句
        private static string SMOS_OS_runDefine;
        private static string SMOS_OS_runInit;
        private static string SMOS_OS_runList;
        private static string SMOS_OS_run100usList;

        public static bool LoadStringLib = false; //是否加载字符库?

        public static int ProtocalNumber = 0;

        public static bool ExistShowNumberIns = false;
        public static bool ExistClearNumberIns = false;


        private static bool SMOS = false;//是否使用SMOS操作系统
        private static string CommonRefLoad;
        private static string CommonRefFunc1;
        private static string CommonRefFunc2;

        private static string UsedCommonRefCode;
        private static int SYS_ServoID;
        private static string UsedMasterPort;
        public static bool SimulateMode = false; //系统的仿真模式

        public static string SysCode; //系统代码

        public static bool ExistCircuit; //程序仿真模式下，是否存在电路图
        public static bool ExistLAPI;

        private static bool HaseServo;

        public static bool isAuto = false;
        public static bool ExistError = false;
        public static string ErrorMessage = "";
        public static MyObject ErrorObject = null;

        private static OS_Type os_type;

        private static ImagePanel t_GPanel;

        private static bool PasteMode = false;
        public static bool UseBindKey;
        public static int UseBindKeyIndex;

        private static string ModName;

        public static void Init()
        {
            DebugOpenSet = true;
        }

        /// <summary>
        /// Lines before the first line starting with either marker go to UserText, each followed by
        /// "\n". The marker line and every line after it go to GCode, joined by "\n" with none
        /// after the last line. For example, "a\n//[图形界面],x\nb" gives UserText "a\n" and GCode
        /// "//[图形界面],x\nb". A Source ending in "\n" yields a final empty line, so UserText gains
        /// one extra "\n".
        /// </summary>
        public static void CodeSplit(string Source, ref string UserText, ref string GCode)//将C源码拆分成全局变量部分和调用部分
        {
            bool append = true;
            StringBuilder STR = new StringBuilder("");
            StringBuilder STR2 = new StringBuilder("");

            string[] Lines = Source.Split('\n');
            for (int i = 0; i < Lines.Length; i ++ )
            {
                if (Lines[i].StartsWith("//[文字隐藏],") || Lines[i].StartsWith("//[图形界面],"))
                {
                    // append is never set back to true, so once a marker is seen every later line
                    // goes to GCode, including any further markers.
                    append = false;
                }

                if (append)
                {
                    STR2.Append(Lines[i]);
                    STR2.Append("\n");
                }
                else
                {
                    STR.Append(Lines[i]);
                    if (i != Lines.Length - 1)
                    {
                        STR.Append("\n");
                    }
                }
            }

            // With no marker line, GCode keeps whatever value the caller passed in.
            if(!append)
                GCode = STR.ToString();
            UserText = STR2.ToString();
        }




        /// <summary>
        /// Outputs with no matching item keep the caller's values, for example ImageList, BaseName
        /// and the flags. The exceptions are Version, SimValueList, BackFilePath and the two
        /// lengths, which are reset before parsing. InitDataList is appended to, so its incoming
        /// value becomes a prefix.
        /// </summary>
        public static void LoadModule(string FullPath, ref BasePort[] tPortList, ref BasePort[] tZWireList, ref int PORTLength, ref int ZWireLength, ref string BaseName, ref string BackFilePath, ref Image BackImage, ref string UserName, ref string DeviceType, ref string ImageList, ref string DriverFilePath, ref string Config, ref string MesFilePath, ref string EXMes, ref Size sz, ref string InitDataList, ref string SimValueList, ref bool isControlModule, ref bool isClientModule, ref bool isClientControlPad, ref bool isClientChannel, ref bool isVHRemoModule, ref bool isYuanJian, ref bool CanSwap, ref string Version)
        {
            Stream stream = File.Open(FullPath, FileMode.Open);
            BinaryFormatter bformatter = new BinaryFormatter();
            // The binder must be set before Deserialize, so that any type other than a string or
            // an image aborts the load with an exception.
            bformatter.Binder = new ModuleFileBinder();
            // The reads must follow the order in which the file was written: the configuration
            // text first, then the background image.
            string str = (string)bformatter.Deserialize(stream);
            BackImage = (Image)bformatter.Deserialize(stream);
            stream.Close();


            string[][] Items = GetConfigFromText(str);
            // Each array has 310 slots, and the counters below index them directly. A 311th port
            // or bus item therefore throws IndexOutOfRangeException.
            tPortList = new BasePort[310];
            tZWireList = new BasePort[310];

            PORTLength = 0; //实际接线端口的总数
            ZWireLength = 0; //实际总线接线端口的总数
            // Items are handled in file order, so a [Version] item must come before any port or
            // bus item. If it does not, those coordinates are parsed with the integer rule for
            // version "0".
            Version = "0";
            SimValueList = null;
            BackFilePath = null;

            for (int i = 0; i < Items.Length; i ++ )
            {
                string[] Item = Items[i];
                if (Item[0] == "[Version]")
                {
                    Version = Item[1];
                }
                else if (Item[0] == "[基本名称]")
                {
                    BaseName = Item[1];
                }
                else if (Item[0] == "[驱动文件路径]")
                {
                    // This key is accepted but skipped; the driver path comes only from
                    // [DriverFilePath].
                    continue;
                }
                else if (Item[0] == "[背景图片路径]")
                {
                    BackFilePath = Item[1];
                }
                else if (Item[0] == "[UserName]")
                {
                    UserName = Item[1];
                }
                else if (Item[0] == "[DeviceType]")
                {
                    DeviceType = Item[1];
                }
                else if (Item[0] == "[ImageList]") //如果没有这个属性, 就不设置, 直接用变量缺省值
                {
                    ImageList = Item[1];
                    // Each ".png" becomes ".jpg". Then, if the first name does not already start
                    // with "a", every comma-separated name gets an "a" prefix. For example,
                    // "x.png,y.png" becomes "x.jpg,y.jpg" and then "ax.jpg,ay.jpg". Only the first
                    // name is checked.
                    ImageList = ImageList.Replace(".png", ".jpg"); 
                    if(ImageList !="" && !ImageList.StartsWith("a"))
                    {
                        ImageList = "a" + ImageList.Replace(",", ",a");;
                    }
                }
                else if (Item[0] == "[DriverFilePath]")
                {
                    DriverFilePath = Item[1];
                }
                else if (Item[0] == "[Config]")
                {
                    Config = Item[1];
                }
                else if (Item[0] == "[MesFilePath]")
                {
                    MesFilePath = Item[1];
                }
                else if (Item[0] == "[EXMes]")
                {
                    EXMes = Item[1];
                }
                else if (Item[0] == "[Init]")
                {
                    // Init items are joined with no separator. Simulate items are each followed by
                    // "\n", and the final one is trimmed after the loop.
                    InitDataList = InitDataList + Item[1];
                }
                else if (Item[0] == "[Simulate]")
                {
                    SimValueList = SimValueList + Item[1] + "\n";
                }

                else if (Item[0] == "[isControlModule]")
                {
                    // Only the exact text "True" sets a flag. Any other text, including "true",
                    // sets it to false.
                    if (Item[1] == "True")
                        isControlModule = true;
                    else
                        isControlModule = false;
                }
                else if (Item[0] == "[isClientModule]")
                {
                    if (Item[1] == "True")
                        isClientModule = true;
                    else
                        isClientModule = false;
                }
                else if (Item[0] == "[isClientControlPad]")
                {
                    if (Item[1] == "True")
                        isClientControlPad = true;
                    else
                        isClientControlPad = false;
                }
                else if (Item[0] == "[isClientChannel]")
                {
                    if (Item[1] == "True")
                        isClientChannel = true;
                    else
                        isClientChannel = false;
                }
                else if (Item[0] == "[isVHRemoModule]")
                {
                    if (Item[1] == "True")
                        isVHRemoModule = true;
                    else
                        isVHRemoModule = false;
                }
                else if (Item[0] == "[isYuanJian]")
                {
                    if (Item[1] == "True")
                        isYuanJian = true;
                    else
                        isYuanJian = false;
                }
                else if (Item[0] == "[CanSwap]")
                {
                    if (Item[1] == "True")
                        CanSwap = true;
                    else
                        CanSwap = false;
                }

                else if (Item[0] == "[坐标]")
                {
                    Point p1 = new Point(Int32.Parse(Item[1]), Int32.Parse(Item[2]));
                }
                else if (Item[0] == "[Size]")
                {
                    // Size is a struct passed by ref, so setting its fields updates the caller's
                    // value directly.
                    sz.Width  = Int32.Parse(Item[1]);
                    sz.Height = Int32.Parse(Item[2]);
                }

                else if (Item[0] == "[端口]")
                {
                    // An unknown direction is reported through Warning.BUG, and the port keeps
                    // NONE.
                    E_DirType DType = E_DirType.NONE;
                    switch (Item[4])
                    {
                        case "UP"   : DType = E_DirType.UP;   break;
                        case "DOWN" : DType = E_DirType.DOWN; break;
                        case "LEFT" : DType = E_DirType.LEFT; break;
                        case "RIGHT": DType = E_DirType.RIGHT;break;
                        case "NONE" : DType = E_DirType.NONE; break;
                        default:               Warning.BUG("GUIcoder: 未知的端口方向枚举类型: " + Item[4]); break;
                    }
                    // The third field is wrapped in commas, so "a,b" is stored as ",a,b,".
                    Item[2] = "," + Item[2] + ",";

                    float px;
                    float py;
                    // Version "0" files store whole-number coordinates, which are parsed as
                    // integers and widened to float. Any other version parses decimals.
                    if (Version == "0")
                    {
                        px = Int32.Parse(Item[5]);
                        py = Int32.Parse(Item[6]);
                    }
                    else
                    {
                        px = float.Parse(Item[5]);
                        py = float.Parse(Item[6]);
                    }

                    string bindKeys = "";
                    // The bind-key field is optional. It is padded to at least two characters with
                    // '*', so a missing field becomes "**" and "A" becomes "A*".
                    if (Item.Length >= 7 + 1) //第8项没有也没关系
                        bindKeys = Item[7];
                    bindKeys = bindKeys.PadRight(2, '*');

                    BasePort port = new BasePort(Item[3], Item[1], Item[2], null, null, DType, px, py, bindKeys);
                    tPortList[PORTLength] = port;
                    PORTLength++;
                }
                else if (Item[0] == "[总线]")
                {
                    // Buses default to UP and have no NONE case. A "NONE" direction therefore
                    // reaches the default branch, gives a warning and stays UP.
                    E_DirType DType = E_DirType.UP;
                    switch (Item[4])
                    {
                        case "UP"   : DType = E_DirType.UP ;break;
                        case "DOWN" : DType = E_DirType.DOWN ;break;
                        case "LEFT" : DType = E_DirType.LEFT ;break;
                        case "RIGHT": DType = E_DirType.RIGHT ;break;
                        default: Warning.BUG("GUIcoder: 未知的总线方向枚举类型: " + Item[4]); break;
                    }

                    Item[2] = "," + Item[2] + ",";
                    string BindReceivePort = null;
                    // The receive port (the eighth field) and the jump condition (the ninth field)
                    // are optional and stay null when absent. Buses get an empty bind-key string.
                    if(Item.Length > 7)
                        BindReceivePort = Item[7];
                    string JumpCondition = null;
                    if (Item.Length > 8)
                        JumpCondition = Item[8];

                    float px;
                    float py;
                    if (Version == "0")
                    {
                        px = Int32.Parse(Item[5]);
                        py = Int32.Parse(Item[6]);
                    }
                    else
                    {
                        px = float.Parse(Item[5]);
                        py = float.Parse(Item[6]);
                    }

                    BasePort port = new BasePort(Item[3], Item[1], Item[2], BindReceivePort, JumpCondition, DType, px, py, "");
                    tZWireList[ZWireLength] = port;
                    ZWireLength ++;
                }
                else
                {
                    // Unknown keys give a warning, and parsing continues with the next item.
                    Warning.BUG("<组件配置> 未知的配置项: " + Item[0]);
                }
            }

            if(SimValueList != null)
                SimValueList = SimValueList.TrimEnd('\n');
        }



        /// <summary>
        /// Only lines strictly between the start marker and the end marker are used. Each line must
        /// start with "//" and end with ",". These are stripped and the rest is split on single
        /// spaces, so "//[Size] 100 50," becomes ["[Size]","100","50"]. With no start marker the
        /// result is empty. With no end marker, parsing runs to the end of the text. Marker
        /// comparison is exact, not a prefix match.
        /// </summary>
        public static string[][] GetConfigFromText(string Text)
        {
            string[] HugeItem = Text.Split('\n');
            // The array is sized to the total line count as an upper bound, and the used part is
            // copied into an array of the right length afterwards.
            string[][] Items = new string[HugeItem.Length][]; //最多组件有这么多列
            int Items_Count = 0; //实际组件个数

            bool Find = false;
            for (int i = 0; i < HugeItem.Length; i ++ )
            {
                if (HugeItem[i] == "//[配置信息开始],")
                {
                    Find = true;
                    continue;
                }

                if (!Find)
                    continue;

                if (HugeItem[i] == "//[配置信息结束],")
                {
                    break;
                }

                // A malformed line is reported but still processed. If execution continues past
                // the warning, a line shorter than three characters makes Remove throw.
                if (!HugeItem[i].StartsWith("//") || !HugeItem[i].EndsWith(","))
                {
                    Warning.BUG("<GetConfigFromText> 系统错误, 图形界面语法解析异常: " + HugeItem[i]);
                }

                string Item = HugeItem[i].Remove(HugeItem[i].Length - 1).Remove(0, 2); //去掉行结尾的 ','号 和行开头的 "//"号
                Items[Items_Count] = Item.Split(' ');
                Items_Count ++;
            }

            string[][] newItems = new string[Items_Count][];
            for (int i = 0; i < Items_Count; i ++ )
            {
                newItems[i] = Items[i];
            }
            return newItems;
        }

        //组件文件中只允许字符串和图片
        private sealed class ModuleFileBinder : SerializationBinder
        {
            /// <summary>
            /// The type is resolved from its type name and assembly name without throwing on
            /// failure. Only string, or Image and its subclasses such as Bitmap, are returned. An
            /// unresolved or any other type throws SerializationException, which stops the
            /// deserialization in LoadModule.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type t = Type.GetType(typeName + ", " + assemblyName, false);
                if (t != null && (t == typeof(string) || typeof(Image).IsAssignableFrom(t)))
                {
                    return t;
                }
                throw new SerializationException("<组件配置> 不允许的数据类型: " + typeName);
            }
        }
    }

}
