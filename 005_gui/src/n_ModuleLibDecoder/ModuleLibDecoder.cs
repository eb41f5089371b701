/*
 * Builds the module library tree by reading a list file and a config file and parsing the list's
 * line-based markup. Init must run first: it picks the config and list files, loads both, and
 * splices in third-party lists from ReadOther. Load then splits the list into lines and hands them
 * to ReadFolderToNode. That recursive parser reports folders and items through the three static
 * delegates. Hidden folders and items are decided from LibConfig, the Sale flags, the LabIndex tag
 * filter and SystemData. The nesting state lives in static fields, so only one parse can run at a
 * time.
 */
namespace n_ModuleLibDecoder
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using n_MainSystemData;
    using n_OS;
    using n_Language;

    public static class ModuleLibDecoder
    {
        /// <summary>
        /// Base name of the list file used by Init; it falls back to OS.USER when still null.
        /// </summary>
        public static String TempLibName = null;
        public static Boolean Sale = false;
        public static Boolean NotShowPack = false;
        /// <summary>
        /// Config key of the innermost open folder, in its full comma-joined form. Items look up
        /// "folder:item" lines in LibConfig with it.
        /// </summary>
        private static String tempName = null;
        /// <summary>
        /// Prefix joined to every item path that has no "s:" marker. A "&lt;setpath&gt;" line sets
        /// it, and it stays in force until the next one, across folder boundaries.
        /// </summary>
        private static String PrePath = null;

        public delegate void DeleEnterFolder(String Name, Color c);
        public delegate void DeleLeaveFolder();
        public delegate void DeleAddNode(String Name, String Path);

        public static DeleEnterFolder deleEnterFolder = null;
        public static DeleLeaveFolder deleLeaveFolder = null;
        public static DeleAddNode deleAddNode = null;

        public static Boolean TestFilePathMode = false;
        public static String CurrentFolderName;

        private static String LibConfig;
        /// <summary>
        /// True while the current folder is hidden. Its lines are still consumed, but no delegate
        /// is called for them.
        /// </summary>
        private static Boolean ignoreFold;
        private static Int32 LastPecent;
        private static Int32 MaxLength;
        private static String LibList;

        /// <summary>
        /// Tag filter for folders. '0' shows every folder; any other char hides each tagged folder
        /// whose tag lacks that char.
        /// </summary>
        private static Char LabIndex;

        public static String OtherPath = null;

        private static void DealProgress(Int32 i)
        {
            Int32 Ratio = i * 11/MaxLength;
            if (Ratio == LastPecent)
            {
                return;
            }

            LastPecent = Ratio;

            if (G.InitMes != null)
            {
            }
        }

        /// <summary>
        /// Must run before Load and isOld, which both read LibList. A non-null OS.DefaultUser
        /// overrides both file choices made above it.
        /// </summary>
        public static void Init()
        {
            if (TempLibName == null)
            {
                TempLibName = OS.USER;
            }

            PrePath = null;

            String FilePath_libconfig = OS.ModuleLibPath + "libconfig_" + OS.USER +".txt";
            if (Sale)
            {
                FilePath_libconfig = OS.SystemRoot + "sercenter" + OS.PATH_S + "libconfig_linkboy.txt"; ;
            }

            String FilePath_lib = OS.ModuleLibPath + TempLibName + ".txt";
            if (G.Loongson)
            {
                FilePath_lib = OS.ModuleLibPath + "linkboy_ls.txt";
            }

            if (OS.DefaultUser != null)
            {
                FilePath_libconfig = OS.SystemPrePath + OS.DefaultUser + OS.PATH_S + "libconfig.txt";
                FilePath_lib = OS.SystemPrePath + OS.DefaultUser + OS.PATH_S + "lib.txt";
            }

            LibConfig = VIO.OpenTextFile(FilePath_libconfig);
            LibList = VIO.OpenTextFile( FilePath_lib );

            // ReadOther still runs in Sale mode so that OtherPath gets filled, though its list
            // text is then dropped.
            String ExtNonBB = ReadOther();
            if (Sale)
            {
                ExtNonBB = "";
            }

            // The "<<other>>" marker line in the main list is where the third-party folder lists
            // are inserted.
            LibList = LibList.Replace("<<other>>", ExtNonBB);
        }

        /// <summary>
        /// The char passed in becomes the folder tag filter for this parse.
        /// </summary>
        public static void Load(Char tindex)
        {
            LabIndex = tindex;

            String[] myStr = LibList.Split('\n');

            for (Int32 i = 0; i < myStr.Length; i++)
            {
                // Only spaces and tabs are trimmed, so every keyword test below sees the line
                // without its indentation.
                myStr[i] = myStr[i].Trim(" \t".ToCharArray());

                if (myStr[i].StartsWith("//"))
                {
                    // Comment lines are blanked instead of removed, so the array length still
                    // equals MaxLength for progress.
                    myStr[i] = "";
                }
            }

            LastPecent = 0;
            MaxLength = myStr.Length;
            Int32 Index = 0;

            ReadFolderToNode(myStr, ref Index);
        }

        /// <summary>
        /// Lists subfolders of a fixed folder under Lib. Every name goes into OtherPath as "name;".
        /// Only names that appear as ";name;" in SystemData.LibOtherShow and that have a list.txt
        /// add text. Each such list gets a "&lt;setpath&gt;" line in front, so its item paths
        /// resolve inside that subfolder.
        /// </summary>
        private static string ReadOther()
        {
            String Ret = "";

            String FilePath = OS.SystemRoot + "Lib" + OS.PATH_S + "第三方模块库";
            DirectoryInfo TheFolder = new DirectoryInfo(FilePath);
            DirectoryInfo[] NextFolder = TheFolder.GetDirectories();

            OtherPath = "";
            foreach (DirectoryInfo iterator in NextFolder)
            {
                OtherPath = OtherPath + iterator.Name + ";";

                if (SystemData.LibOtherShow.IndexOf(";" + iterator.Name + ";") == -1)
                {
                    continue;
                }

                String List = FilePath + OS.PATH_S + iterator.Name + OS.PATH_S + "list.txt";

                if (!File.Exists(List))
                {
                    continue;
                }

                String FileString = VIO.OpenTextFile(List);
                Ret = Ret + "<setpath>第三方模块库" + OS.PATH_S + iterator.Name + OS.PATH_S + "\n";
                Ret = Ret + FileString;
            }

            return Ret;
        }

        /// <summary>
        /// Runs a full parse with no delegates and no tag filter, so the only output is a message
        /// for each missing library file. TestFilePathMode stays true afterwards.
        /// </summary>
        public static void TestPath()
        {
            TestFilePathMode = true;
            deleEnterFolder = null;
            deleLeaveFolder = null;
            deleAddNode = null;

            Load('0');
        }

        /// <summary>
        /// Returns true only when the path is not a substring of LibList and does not start with
        /// OS.UserLibName. Any path found in the list, or under the user library, counts as
        /// current.
        /// </summary>
        public static Boolean isOld(String path)
        {
            if (LibList.IndexOf(path) == -1)
            {
                if (!path.StartsWith(OS.UserLibName))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Handles lines from Index until a "&lt;/fold&gt;" line or the end. On "&lt;/fold&gt;" it
        /// returns with Index still on that line, and the caller's Index++ at the bottom steps past
        /// it. Each "&lt;fold&gt;" recurses once, so nesting in the file becomes nesting of calls.
        /// </summary>
        private static void ReadFolderToNode(string[] Line, ref Int32 Index)
        {
            while (Index < Line.Length)
            {
                DealProgress(Index);
                string onethHeadWord = Line[Index];

                if (onethHeadWord == "")
                {
                    //nothing
                }
                else if (onethHeadWord.StartsWith("<setpath>"))
                {
                    // Drops the 9-character "<setpath>" keyword; the rest becomes PrePath.
                    onethHeadWord = onethHeadWord.Remove(0, 9);

                    PrePath = onethHeadWord;
                }
                else if (onethHeadWord.StartsWith("</fold>"))
                {
                    if (!ignoreFold)
                    {
                        if (deleLeaveFolder != null)
                        {
                            deleLeaveFolder();
                        }
                    }
                    return;
                }
                else if (onethHeadWord.StartsWith("<fold>"))
                {
                    DealProgress(Index);
                    String Tag = null;

                    // A fold line reads "<fold>" + name + "," + R-G-B, with an optional ";" + tag.
                    // For "<fold>A,B,10-20-30;12", the tag is "12", the colour text is "10-20-30"
                    // and the name is "A,B". The name keeps its own comma because the colour is
                    // cut at the last one.
                    Int32 HaveSon = onethHeadWord.LastIndexOf(';');

                    if (HaveSon != -1)
                    {
                        Tag = onethHeadWord.Remove(0, HaveSon + 1);
                        onethHeadWord = onethHeadWord.Remove(HaveSon);
                    }

                    Int32 x = onethHeadWord.LastIndexOf(',');
                    String color = onethHeadWord.Remove(0, x + 1);
                    String name = onethHeadWord.Remove(x).Remove(0, 6);
                    String[] color_in_string = color.Split('-');
                    // Int32.Parse throws on non-numeric parts, and Color.FromArgb throws on values
                    // outside 0 to 255.
                    Color c = Color.FromArgb(
                        Int32.Parse(color_in_string[0]),
                        Int32.Parse(color_in_string[1]),
                        Int32.Parse(color_in_string[2])
                    );

                    // The outer hidden flag and folder key are saved here and restored after the
                    // recursive call, so a hidden child folder does not hide its later siblings.
                    Boolean outerIgnoreFold = ignoreFold;
                    String outerTempName = tempName;
                    // A folder is hidden when its full name appears in LibConfig as a whole line,
                    // with a newline on each side.
                    ignoreFold = LibConfig.IndexOf("\n" + name +"\n") != -1;

                    if ((NotShowPack || !Sale) && name == "temp,temp")
                    {
                        ignoreFold = true;
                    }

                    if (LabIndex != '0' && Tag != null && Tag.IndexOf(LabIndex) == -1)
                    {
                        ignoreFold = true;
                    }

                    tempName = name;

                    // Names hold two forms split by a comma: the first is used when
                    // Language.isChinese is true, the second otherwise. A name with no comma
                    // throws in the second case.
                    String[] sl = name.Split(',');

                    if (Language.isChinese)
                    {
                        name = sl[0];
                    }
                    else
                    {
                        name = sl[1];
                    }

                    CurrentFolderName = name;

                    if (!ignoreFold)
                    {
                        if (deleEnterFolder != null)
                        {
                            deleEnterFolder(name, c);
                        }
                    }

                    // Skips the fold line itself, so the recursive call starts on the folder's
                    // first child line.
                    Index++;

                    ReadFolderToNode(Line, ref Index);
                    ignoreFold = outerIgnoreFold;
                    tempName = outerTempName;
                }
                else if (onethHeadWord.StartsWith("<item>"))
                {
                    DealProgress(Index);
                    // An item line missing its final comma is reported and only that line is
                    // skipped.
                    if (!onethHeadWord.EndsWith(","))
                    {
                        MessageBox.Show("<item> 缺少结尾逗号: " + onethHeadWord);
                        Index++;
                        continue;
                    }

                    String name = onethHeadWord.Remove(onethHeadWord.Length - 1).Remove(0, 6);
                    // An item is hidden when LibConfig has the whole line "folder:item", built
                    // from the full names of both.
                    Boolean AlreadyHave = LibConfig.IndexOf("\n" + tempName + ":" + name+"\n") != -1;
                    Boolean ForceToDel = !SystemData.ShowOldModule && name == "过时模块" ;

                    String[] sl = name.Split(',');

                    if (Language.isChinese)
                    {
                        name = sl[0];
                    }
                    else
                    {
                        name = sl[1];
                    }

                    String NodePath = null;

                    // Walks the item's body up to "</item>" and leaves Index there. Lines of
                    // hidden items are still walked so that parsing picks up after the item.
                    for (Int32 i = Index + 1; i < Line.Length; i++)
                    {
                        if (Line[i] == "")
                        {
                            continue;
                        }

                        if (Line[i] == "</item>")
                        {
                            Index = i;
                            break;
                        }
                        else
                        {
                            if (ignoreFold || AlreadyHave || ForceToDel)
                            {
                                continue;
                            }

                            if (Line[i] != "<nextcolumn>")
                            {
                                // Keeps the text after the first space. When there is no space,
                                // IndexOf returns -1 and the whole line is kept.
                                String path = Line[i].Remove(0, 1 + Line[i].IndexOf(' '));

                                if (!path.EndsWith( ","))
                                {
                                    MessageBox.Show("路径项缺少结尾逗号: " + path);
                                    continue;
                                }

                                path = path.Remove(path.Length - 1);

                                // A ",SS:N" entry is dropped in Sale mode, and a ",SS:O" entry is
                                // kept only in Sale mode. Each marker is cut off when kept.
                                if (path.EndsWith(",SS:N"))
                                {
                                    if (Sale)
                                    {
                                        continue;
                                    }

                                    path = path.Remove(path.Length - 5);
                                }

                                if (path.EndsWith(",SS:O"))
                                {
                                    if(!Sale)
                                    {
                                        continue;
                                    }

                                    path = path.Remove(path.Length - 5);
                                }

                                String Post = null;

                                // A ",90" suffix becomes "=90" after the path. With PrePath "x/",
                                // the entry "k b.txt,90," gives "x/b.txt=90," in NodePath.
                                if (path.EndsWith(",90"))
                                {
                                    path = path.Remove(path.Length - 3);
                                    Post = "=90";
                                }
                                else
                                {
                                    Post = null;
                                }

                                // In test mode, a missing file is reported and left out of
                                // NodePath. "var", ":"-prefixed and "s:"-prefixed entries are not
                                // checked.
                                if (
                                    TestFilePathMode &&
                                    path != "var" && 
                                    !path.StartsWith(":") && 
                                    !path.StartsWith("s:") &&
                                    !File.Exists(OS.ModuleLibPath + PrePath + path)
                                )
                                {
                                    MessageBox.Show("不存在的库文件: " + OS.ModuleLibPath + path);
                                }
                                else if (path.StartsWith("s:"))
                                {
                                    // The "s:" marker means the path is used as given, without
                                    // PrePath.
                                    path = path.Remove(0, 2);

                                    NodePath = NodePath + path + Post + ",";
                                }
                                else
                                {
                                    NodePath = NodePath + PrePath + path + Post + ",";
                                }
                            }
                            else
                            {
                                // "<nextcolumn>" goes into NodePath unchanged as its own
                                // comma-separated entry.
                                NodePath = NodePath + Line[i] + ",";
                            }
                        }                       
                    }
                        
                    // NodePath stays null when every entry was hidden, skipped or missing, so
                    // empty items are never added.
                    if (NodePath != null)
                    {
                        if (deleAddNode != null)
                        {
                            deleAddNode(name, NodePath);
                        }
                    }
                }
                else
                {
                    // Any line matching no keyword is reported with its length and the code of its
                    // first char, which shows stray invisible characters.
                    MessageBox.Show( "装载组件库时遇到未知的类型: ["+ onethHeadWord + "]" + onethHeadWord.Length + " - " + (Int32)(onethHeadWord[0]));
                }

                Index++;
            }
        }
    }
}
