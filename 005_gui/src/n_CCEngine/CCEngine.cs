/*
 * Simulates a circuit of elements by repeated relaxation. Each element is a row of doubles in
 * ElmList: a type code, four parameter or state slots, then a current and voltage pair for each
 * pin. NodeList records which element pins are joined. DLL_Run copies the rows in from the byte
 * buffer BASE as 32-bit fixed-point numbers, calls Run, and writes every row back. Run first
 * applies clocked updates through C_Tick, then alternates C_Run, where each element pushes its own
 * pin voltages, with C_ComV, which sets every pin on a node to the node's mean voltage. Init must
 * run before DLL_Reset and DLL_Run, because the constructor allocates the shared arrays; a ROM
 * table read from a hex text file feeds the ROM8X8 element.
 */
using n_HardModule;
using n_ConstString;
using System;
using System.Windows.Forms;
using n_CCode;
using System.Drawing;

using n_OS;
using n_Data;
using E_CC_Type = n_HardModule.Elm.E_CC_Type;
namespace n_CCEngine
{
	/// <summary>
	/// All working data sits in static fields shared by every caller. The instance held in CCE
	/// supplies only Run and the per-element handlers, and constructing another instance
	/// reallocates the static arrays and drops their contents.
	/// </summary>
	public class CCEngine
	{
		/// <summary>
		/// Startup countdown length: ResetSim sets StartTime to this, and each DLL_Run lowers it by
		/// one until it reaches 0.
		/// </summary>
		const  int	MaxStartTime	= 10;

        /// <summary>
        /// Slot indices within one ElmList row: slot 0 holds the element type cast to E_CC_Type,
        /// and slots 1 to 4 hold parameters or state that handlers keep between calls, such as a
        /// stored clock level or a count.
        /// </summary>
        private const ushort TYPE       = 0;
        private const ushort X1         = 1;
        private const ushort X2         = 2;
        private const ushort X3         = 3;
        private const ushort X4         = 4;

        //"v_Info"
        public const ushort ECVI = 0 + 5;
        /// <summary>
        /// Pin k keeps its current at slot 5 + 2(k-1) and its voltage in the next slot, so pin 1
        /// uses slots 5 and 6 and pin 18 uses slots 39 and 40; C_ComV reaches the voltage slots
        /// through ECVI using this same layout.
        /// </summary>
        private const ushort EI1 = 0 + 5;
        private const ushort EV1 = 1 + 5;
        private const ushort EI2 = 2 + 5;
        private const ushort EV2 = 3 + 5;
        private const ushort EI3 = 4 + 5;
        private const ushort EV3 = 5 + 5;
        private const ushort EI4 = 6 + 5;
        private const ushort EV4 = 7 + 5;
        private const ushort EI5 = 8 + 5;
        private const ushort EV5 = 9 + 5;
        private const ushort EI6 = 10 + 5;
        private const ushort EV6 = 11 + 5;
        private const ushort EI7 = 12 + 5;
        private const ushort EV7 = 13 + 5;
        private const ushort EI8 = 14 + 5;
        private const ushort EV8 = 15 + 5;
        private const ushort EI9 = 16 + 5;
        private const ushort EV9 = 17 + 5;
        private const ushort EI10 = 18 + 5;
        private const ushort EV10 = 19 + 5;
        private const ushort EI11 = 20 + 5;
        private const ushort EV11 = 21 + 5;
        private const ushort EI12 = 22 + 5;
        private const ushort EV12 = 23 + 5;
        private const ushort EI13 = 24 + 5;
        private const ushort EV13 = 25 + 5;
        private const ushort EI14 = 26 + 5;
        private const ushort EV14 = 27 + 5;
        private const ushort EI15 = 28 + 5;
        private const ushort EV15 = 29 + 5;
        private const ushort EI16 = 30 + 5;
        private const ushort EV16 = 31 + 5;
        private const ushort EI17 = 32 + 5;
        private const ushort EV17 = 33 + 5;
        private const ushort EI18 = 34 + 5;
        private const ushort EV18 = 35 + 5;
        /// <summary>
        /// Row length: 5 header slots plus 18 pins times 2 gives 41 slots, so each element record
        /// in BASE spans 41 × 4 = 164 bytes.
        /// </summary>
        public const ushort VNumber =  ECVI + 36; //v_Info len

        /// <summary>
        /// Minimum forward difference, in the same units as pin voltages, before Run_Diode and
        /// Run_Triode conduct.
        /// </summary>
        private const	double	Diogate	    = 500.0;
        /// <summary>
        /// Logic high level driven by sources, gates and flip-flop outputs; DC_h2, half of it
        /// (2500), is the threshold every logic input compares against, and only values strictly
        /// above it count as high.
        /// </summary>
        private const	double	DC	        = 5000;
        private const	double	DC_h2	    = DC / 2;

        /// <summary>
        /// Byte buffer holding the element records; DLL_Run reads and writes 4-byte slots from
        /// VI_Addr onward, so it must cover VI_Addr + ELength × 164 bytes.
        /// </summary>
        public static byte[] BASE;

        /// <summary>
        /// Byte buffer from which DLL_Reset copies the node table, starting at NL_Addr.
        /// </summary>
        public static byte[] ByteCodeList;

        /// <summary>
        /// Byte offset in BASE of the first element record, taken unchanged from DLL_Reset.
        /// </summary>
        private static int VI_Addr;

        /// <summary>
        /// Byte offset in ByteCodeList of the node table, reduced modulo 65536 in DLL_Reset.
        /// </summary>
        private static int NL_Addr;

        /// <summary>
        /// Remaining startup calls: while it is above 5, C_Run skips one element per pass; once it
        /// is below 5, DLL_Run reloads only the header slots; C_Tick runs only when it is 0.
        /// </summary>
        private static int StartTime;
        //GUI interface
        public static CCEngine CCE;


        /// <summary>
        /// Path of the last ROM file chosen; null means no ROM was loaded, and both GetROM_Code and
        /// ResetSim test for it.
        /// </summary>
        private static string ROM_Path = null;

        /// <summary>
        /// One row of VNumber doubles per element, 500 rows allocated by the constructor, so
        /// ELength must not exceed 500; the row index is the element index that NodeList refers to.
        /// </summary>
        public static double[][] ElmList;

        /// <summary>
        /// Number of element rows in use, set by DLL_Reset; every loop over elements stops here.
        /// </summary>
        public static ushort    ELength = 0;

        /// <summary>
        /// Node table copied from ByteCodeList. Byte 0 is the node count; then each node has one
        /// link-count byte followed by that many pairs of element index and 1-based pin number.
        /// </summary>
        public static byte[]    NodeList;

        //Device ROM Size:1024B
        private static byte[] ROM;

        //step
        public static double		SN;

        /// <summary>
        /// Loop flag for Run: it is set true before each pass and cleared by C_ComV when C_ComV
        /// processes any node.
        /// </summary>
        private bool isOK = false;

        /// <summary>
        /// Set by C_Run when it processes at least one element; Run uses it to decide whether to
        /// make the two calls after the loop.
        /// </summary>
        private bool exist = true;

        /// <summary>
        /// Creates the engine instance; its constructor allocates ElmList, NodeList and ROM, so
        /// this must run before DLL_Reset and DLL_Run.
        /// </summary>
        public static void Init()
        {
            CCE = new CCEngine();
        }

        /// <summary>
        /// Restarts the startup countdown and, if a ROM file was chosen earlier, rereads it so that
        /// edits to that file take effect on the next run.
        /// </summary>
        public static void ResetSim()
        {
            StartTime = MaxStartTime;
            if (ROM_Path != null)
                LoadFileData();
        }

        /// <summary>
        /// Sets the element count and buffer offsets, then copies the node table. buf1 is used as
        /// given, while buf2 keeps only its low 16 bits; n must be at most 500 to fit ElmList.
        /// </summary>
        public static void DLL_Reset(uint buf1, uint buf2, ushort n, uint bufROM)
        {
            ELength = n;

            VI_Addr = (int)buf1;
            // Only the low 16 bits select the offset: for example buf2 = 0x10020 gives NL_Addr =
            // 0x20.
            NL_Addr = ((int)buf2) % (65536);

            // Copies all 1024 bytes of NodeList however many the node table uses, so ByteCodeList
            // must hold at least NL_Addr + 1024 bytes.
            for (int i = 0; i < NodeList.Length; ++i)
                NodeList[i] = ByteCodeList[NL_Addr + i];
        }

        /// <summary>
        /// One simulation step: load rows from BASE, call Run, store rows back, then advance the
        /// startup countdown. Each slot is a signed 32-bit fixed-point value, divided by
        /// ConstString.FixScale on load and multiplied by it on store.
        /// </summary>
        public static void DLL_Run()
        {
            int n = VNumber;
            // Once StartTime drops below 5, only slots 0 to 4 (type and X1..X4) are reloaded, and
            // pin voltages and currents carry over in ElmList from the previous call. Starting
            // from 10, this gives full loads on the first six calls after ResetSim (StartTime 10
            // down to 5).
            if (StartTime < 5)
                n = 5;
            for (int i = 0; i < ELength; ++i)
                for (int j = 0; j < n; ++j)
                {
                    // Byte offset of slot j in element i. For element 2, slot 6 (pin 1 voltage),
                    // the offset is VI_Addr + 2 × 164 + 6 × 4 = VI_Addr + 352.
                    int PtrV = VI_Addr + i * (int)VNumber * 4 + j * 4;
                    Int64 DataV = Data.GetInt32(BASE,PtrV);
                    ElmList[i][j] = DataV/ConstString.FixScale;
                }

            //run
            CCE.Run();

            // Writes back every slot, header slots included, so state that C_Tick changed in
            // X1..X4 reaches BASE and is there on the next load.
            for (int i = 0; i < ELength; ++i)
                for (int j = 0; j < VNumber; j++)
                {
                    double DataV;
                    DataV = ElmList[i][j];
                    int PtrV = VI_Addr + i * (int)VNumber * 4 + j * 4;
                    // The (int) cast truncates toward zero after scaling, so any part finer than
                    // 1/FixScale is lost on each store.
                    Data.SetInt32(BASE, PtrV, (int)( DataV*ConstString.FixScale ));
                }

            // Counts down to 0 and stays there; only ResetSim raises it again.
            if (StartTime > 0)
                --StartTime;
        }

        /// <summary>
        /// Builds one source line declaring SYS_CTCOM_ROM as a uint8 array holding the first 256
        /// ROM bytes in decimal, each followed by a comma. For example, a ROM starting 10, 255
        /// gives "[10,255,...,];" with a comma before the closing bracket. When no ROM file has
        /// been chosen, the array is a single 0.
        /// </summary>
        public static string GetROM_Code()
        {
            if (ROM_Path == null)
                return "[]#.code uint8 SYS_CTCOM_ROM = [0];\n";
            string text = "[]#.code uint8 SYS_CTCOM_ROM = [";
            // 16 × 16 = 256 entries, the same 8-bit address range Run_ROM8X8 reads; ROM bytes 256
            // to 1023 are not emitted.
            for (int i = 0; i < 16 * 16; i++)
                text += (ROM[i]) + ",";
            text += "];\n";
            return text;
        }

        //rom
        public static void LoadROM()
        {
            // Opens a file dialog that accepts any file type. On OK the path is remembered in
            // ROM_Path and parsed at once; Cancel leaves the previous path and ROM contents
            // unchanged.
            OpenFileDialog LoadDct = new OpenFileDialog();
            LoadDct.Filter = "所有类型文件 | *.*";
            LoadDct.Title = "请选择文件";
            LoadDct.InitialDirectory = G.ccode.FilePath;

            DialogResult dr = LoadDct.ShowDialog();
            if (dr == DialogResult.OK)
            {
                ROM_Path = LoadDct.FileName;
                LoadFileData();
            }
        }

        /// <summary>
        /// Fills ROM from the text file at ROM_Path, storing space-separated hexadecimal tokens in
        /// order from ROM[0]. The array is zeroed first, so bytes past the last token read as 0.
        /// For example, the lines "0A FF" and "3" give ROM[0..2] = 10, 255, 3.
        /// </summary>
        static void LoadFileData()
        {
            string Text = VIO.OpenTextFile(ROM_Path);
            string[] lineList = Text.Split(new char[] { '\n' });
            for (int i = 0; i < ROM.Length; i++)
                ROM[i] = 0;
            int count = 0;
            for (int i = 0; i < lineList.Length; i++)
            {
                // A line holding only "\r" from CRLF endings is not empty here, but it yields only
                // blank tokens, which the Trim check below skips.
                if (lineList[i] == "")
                    continue;
                string[] s = lineList[i].Split(new char[] { ' ' });
                for (int wi = 0; wi < s.Length; wi++)//以空格分割
                {
                    if (s[wi].Trim() == "") continue;

                    String tmp = s[wi];
                    // HexNumber allows leading and trailing white space, so a token such as "FF\r"
                    // still parses. A non-hex token throws FormatException and leaves ROM partly
                    // filled, and a 1025th token throws IndexOutOfRangeException. Values above FF
                    // keep only their low byte after the cast, so "1FF" stores 255.
                    int d = int.Parse(tmp, System.Globalization.NumberStyles.HexNumber);
                    ROM[count] = (byte)d;
                    count++;
                }
            }
        }

        /// <summary>
        /// Allocates the shared static arrays: 500 element rows of 41 slots, plus 1024-byte
        /// NodeList and ROM. Every value starts at zero until DLL_Run or LoadFileData fills it.
        /// </summary>
        public CCEngine()
        {
            int len = 500;
            ElmList = new double[len][];
            for (ushort i = 0; i < len; ++i)
                ElmList[i] = new double[VNumber];

            NodeList = new byte[1024];
            ROM = new byte[1024];
        }

        /// <summary>
        /// Advances the circuit one step. C_Tick runs once before any relaxation pass, so clocked
        /// elements react to the pin voltages left by the previous call; then C_Run and C_ComV
        /// alternate up to SubIterCountMax times.
        /// </summary>
        public void Run()
        {
            exist = false;

			// During startup no element ticks, so clock edges seen then are not acted on, and the
			// stored previous-clock slots keep their loaded values until ticking resumes.
			if(StartTime == 0)
				C_Tick();



			int SubIterCount = 0;
			int SubIterCountMax =500; 
			// SN divides the step that several passive handlers take toward their targets; at 1,
			// each of those handlers applies its full correction in one pass.
			SN = 1;

			SubIterCount = 0;
            // With isOK set true before each pass and cleared by C_ComV for any node, the loop
            // ends after one pass only when the node table lists zero nodes; otherwise it runs
            // SubIterCountMax passes.
            while (true)
			{
				isOK = true;
				C_Run();
				C_ComV();
                ++SubIterCount;
                if (isOK || SubIterCount >= SubIterCountMax)
                    break;
			}
            // The two calls below are made only when C_Run processed at least one element during
            // this step; with ELength 0 they are skipped.
            if (exist)
            {
                G.MyRefresh();
                G.CGPanel.MyRefresh();
            }
        }

        /// <summary>
        /// Joins the pins of each node by averaging: it sums the voltage slot of every linked pin,
        /// divides by the link count, and writes the mean back to all of them. For example, two
        /// pins at 4000 and 1000 both become 2500. Nodes are read in sequence, with nc moving past
        /// each node's count byte and link pairs.
        /// </summary>
        private void C_ComV()
        {
            ushort nume = NodeList[0];
            ushort nc = 1;
            ushort num = 0;
            double v = 0;
            while (num < nume)
            {
                // Link count times 2 is the number of bytes the node's pairs occupy; the byte cast
                // keeps it modulo 256, so counts up to 127 are taken exactly.
                ushort numLink = (byte)(NodeList[nc] * 2);
                nc++;

                double sumI = 0;
                double sumN = 0;
                for (ushort ni = nc; ni < nc + numLink; ni += 2)
                {
                    byte dn = NodeList[ni];

                    // Pin numbers in the table are 1-based; subtracting 1 gives the offset used
                    // with ECVI.
                    byte pn = (byte)(NodeList[ni + 1] - 1);

                    // ECVI + pn*2 + 1 is the voltage slot of pin pn+1: pin 1 gives 5 + 0 + 1 = 6,
                    // which is EV1.
                    double vi = ElmList[dn][ECVI + pn * 2 + 1];
                    sumI += vi;
                    sumN++;
                }
                double ave = sumI / sumN;

                for (ushort ni = nc; ni < nc + numLink; ni += 2)
                {
                    byte dn = NodeList[ni];
                    byte pn = (byte)(NodeList[ni + 1] - 1);
                    ElmList[dn][ECVI + pn * 2 + 1] = ave;
                }
                nc = (ushort)(nc + numLink);
                num = (ushort)(num + 1);
                isOK = false;
                v = ave;
            }
        }

        /// <summary>
        /// Applies once-per-step state changes for clocked and storage elements, chosen by the
        /// row's type slot. Each Tick handler writes only state slots X1..X4, and the matching Run
        /// handler then drives outputs from those slots.
        /// </summary>
        private void C_Tick()
        {
            for (ushort i = 0; i < ELength; ++i)
                switch ((E_CC_Type)ElmList[i][TYPE])
                {
                    case E_CC_Type.VCC:
                        Tick_VCC(i);
                        break;
                    case E_CC_Type.GND:
                        Tick_GND(i);
                        break;
                    case E_CC_Type.Power:
                        Tick_Power(i);
                        break;
                    case E_CC_Type.Capacity:
                        Tick_Capacity(i);
                        break;
                    case E_CC_Type.Inductance:
                        Tick_Inductance(i);
                        break;
                    case E_CC_Type.CP_D://D类型触发器
                        Tick_CP_D(i);
                        break;
                    case E_CC_Type.QCount8:
                        Tick_QCount8(i);
                        break;
                    case E_CC_Type.QCount8L:
                        Tick_QCount8L(i);
                        break;
                    case E_CC_Type.Lock8:
                        Tick_Lock8(i);
                        break;
                    case E_CC_Type.T_RS:
                        Tick_TRS(i);
                        break;
                    case E_CC_Type.CP_JK:
                        Tick_CP_JK(i);
                        break;
                    case E_CC_Type.OSC:
                        Tick_OSC(i);
                        break;
                    // These types, and any type code without a case, have no clocked state, so
                    // nothing happens for them here.
                    case E_CC_Type.Diode:
                        break;
                    case E_CC_Type.Key:
                        break;
                    case E_CC_Type.OP_Amp://运算放大器

                        break;
                    case E_CC_Type.M_D:

                        break;
                    case E_CC_Type.ROM8X8:
                        break;
                    default:
                        break;
                }
        }

        /// <summary>
        /// Lets each element update its own pins once, chosen by the type slot. Types without a
        /// case here, such as M_D, are left unchanged, yet they still set exist.
        /// </summary>
        private void C_Run()
        {
            // While StartTime is 6 to 10, the element at index StartTime % ELength is skipped;
            // with ELength 3 and StartTime 10, element 1 is skipped. The modulo is evaluated only
            // inside the loop, so ELength 0 never divides by zero.
            for (ushort i = 0; i < ELength; ++i)
                if (StartTime > 5 && ((StartTime % ELength) == i))
                    ;
                else
                {
                    exist = true;
                switch ((E_CC_Type)ElmList[i][TYPE])
                {
                    case E_CC_Type.VCC:
                        Run_VCC(i);
                        break;
                    case E_CC_Type.GND:
                        Run_GND(i);
                        break;
                    case E_CC_Type.Capacity:
                        Run_Capacity(i);
                        break;
                    case E_CC_Type.Inductance:
                        Run_Inductance(i);
                        break;
                    case E_CC_Type.Diode:
                        Run_Diode(i);
                        break;
                    case E_CC_Type.LED:
                        Run_Diode(i);
                        break;
                    case E_CC_Type.Power:
                        Run_Power(i);
                        break;
                    case E_CC_Type.Resister:
                        Run_Resister(i);
                        break;
                    case E_CC_Type.DResister:
                        Run_Resister(i);
                        break;
                    case E_CC_Type.D3Resister:
                        Run_D3Resister(i);
                        break;
                    case E_CC_Type.Triode:
                        Run_Triode(i);
                        break;
                    case E_CC_Type.OP_Amp:
                        Run_OP_Amp(i);
                        break;
                    case E_CC_Type.Key:
                        Run_Key(i);
                        break;
                    case E_CC_Type.PinInput:
                        Run_PinInput(i);
                        break;
                    case E_CC_Type.PinOutput:
                        Run_PinOutput(i);
                        break;
                    case E_CC_Type.Input:

                        Run_Input(i);
                        break;
                    case E_CC_Type.Input1:

                        Run_Input1(i);
                        break;
                    case E_CC_Type.Trans:
                        Run_Trans(i);
                        break;
                    case E_CC_Type.Not:
                        Run_Not(i);
                        break;
                    case E_CC_Type.Or:
                        Run_Or(i);
                        break;
                    case E_CC_Type.And:
                        Run_And(i);
                        break;
                    case E_CC_Type.Or3:
                        Run_Or3(i);
                        break;
                    case E_CC_Type.And3:
                        Run_And3(i);
                        break;
                    case E_CC_Type.OrNot:
                        Run_OrNot(i);
                        break;
                    case E_CC_Type.AndNot:
                        Run_AndNot(i);
                        break;
                    case E_CC_Type.AndNot3:
                        Run_AndNot3(i);
                        break;
                    case E_CC_Type.OrNot3:
                        Run_OrNot3(i);
                        break;
                    case E_CC_Type.Xor:
                        Run_Xor(i);
                        break;
                    case E_CC_Type.Xnor:
                        Run_Xnor(i);
                        break;
                    case E_CC_Type.CP_D://D类型触发器
                        Run_CP_D(i);
                        break;

                    case E_CC_Type.QCount8:
                        Run_QCount8(i);
                        break;
                    case E_CC_Type.QCount8L:
                        Run_QCount8L(i);
                        break;
                    case E_CC_Type.Lock8:
                        Run_Lock8(i);
                        break;
                    case E_CC_Type.T_RS:
                        Run_TRS(i);
                        break;
                    case E_CC_Type.CP_JK:
                        Run_CP_JK(i);
                        break;

                    case E_CC_Type.OSC:
                        Run_OSC(i);
                        break;
                    case E_CC_Type.ROM8X8:
                        Run_ROM8X8(i);
                        break;
                    case E_CC_Type.DCD38:
                        Run_DCD38(i);
                        break;
                    case E_CC_Type.CMP:
                        Run_CMP(i);
                        break;
                }
                }
        }

        /// <summary>
        /// Records in X3 the current pin 1 carried at the end of the previous step, which Run_VCC
        /// adds to the set level in X1.
        /// </summary>
        private void Tick_VCC(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            ElmList[i][X3] = i1;

        }

        private void Tick_GND(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            ElmList[i][X3] = i1;
        }

        /// <summary>
        /// Drives pin 1 to X1 + X3 in one step without changing X1; with X1 = 5000 and X3 = 20, the
        /// pin becomes 5020.
        /// </summary>
        private void Run_VCC(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            double x1 = ElmList[i][X1];
            double ci = ElmList[i][X3];

            //update pins
            x1 += ci;
            // The current is the jump the pin makes to reach its target in this pass.
            i1 = x1 - v1;
            v1 = x1;

            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;
        }

        /// <summary>
        /// Drives pin 1 to the value in X3, the current saved by Tick_GND, and stores the jump as
        /// the pin current; with X3 = 0 the pin is pulled to 0.
        /// </summary>
        private void Run_GND(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            double ci = ElmList[i][X3];

            //update pins
            double x1 = ci;
            i1 = x1 - v1;
            v1 = x1;

            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;
        }

        /// <summary>
        /// Stores the currents of both terminals from the previous step into X3 and X4 for
        /// Run_Power.
        /// </summary>
        private void Tick_Power(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];



            ElmList[i][X3] = i1;
            ElmList[i][X4] = i2;
        }

        /// <summary>
        /// Moves pin 1 toward X1 + X3 and pin 2 toward X4, each by 1/SN of the gap. The running X1
        /// + X3 is not written back, so X1 stays the set level.
        /// </summary>
        private void Run_Power(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];

            double x1 = ElmList[i][X1];
            double x2 = ElmList[i][X2];
            //number
            double ci = ElmList[i][X3];
            double co = ElmList[i][X4];

            //update pins
            x1 += ci;
            double x2np1 = co;//x2n+1
            i1 = x1 - v1;
            // Currents are taken before the move, so with SN 1 each equals the full jump its pin
            // makes.
            v1 += (x1 - v1) / SN;
            i2 = x2np1 - v2;
            v2 += (x2np1 - v2) / SN;

            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;

            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;
        }



        /// <summary>
        /// Moves both pins toward each other by their difference divided by X1 × 1000 + 1. With v1
        /// = 5000, v2 = 0 and X1 = 1, c = 5000/1001 ≈ 5, so v1 ≈ 4995, v2 ≈ 5, and the currents are
        /// about −5 and +5. The +1 keeps the divisor at least 1 for X1 ≥ 0; with X1 = 0 the full
        /// difference moves and the two voltages exchange.
        /// </summary>
        private void Run_Resister(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];

            //number
            double ci = ElmList[i][X1];

            //update pins
            double c = v1 - v2;
            c = c / (ci * 1000 + 1);
            v1 += -c / SN;
            v2 += c / SN;
            i1 = -c;
            i2 = -i1;


            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;

            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;
        }


        /// <summary>
        /// Two resistor segments in series, each applied like Run_Resister: X1 joins pins 1 and 2,
        /// and X2 joins pins 2 and 3. The second segment uses pin 2 as already moved by the first,
        /// and pin 2's current is set so the three currents sum to zero.
        /// </summary>
        private void Run_D3Resister(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];
            //number
            double ci = ElmList[i][X1];

            //update pins
            double c = v1 - v2;
            c = c / (ci * 1000 + 1);
            v1 += -c / SN;
            v2 += c / SN;
            i1 = -c;
            i2 = -i1;

            //number
            ci = ElmList[i][X2];

            //update pins
            c = v2 - v3;
            c = c / (ci * 1000 + 1);
            v2 += -c / SN;
            v3 += c / SN;
            i3 = c;
            i2 = -(i1 + i3);//KCL

            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;

            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;

            ElmList[i][EV3] = v3;
            ElmList[i][EI3] = i3;
        }

        /// <summary>
        /// When X1 exceeds 0.5, the pins are linked with no resistance; otherwise both currents are
        /// zeroed and the voltages stay as they were.
        /// </summary>
        private void Run_Key(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];

            //number
            double c1 = ElmList[i][X1];
            if (c1 > 0.5)
            {
                //update pins
                double c = v1 - v2;
                // With SN 1 the full difference moves, so the two pin voltages exchange: v1 = 3000
                // and v2 = 1000 become 1000 and 3000.
                v1 -= c / SN;
                v2 += c / SN;
                i1 = -c;
                i2 = -i1;
            }
            else
            {
                i1 = 0;
                i2 = 0;
            }

            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;

            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;
        }




        /// <summary>
        /// Conducts from pin 1 to pin 2 only once the difference reaches Diogate; the excess is
        /// divided by 10 and moved between the pins. With v1 = 2000 and v2 = 0, c = (2000 − 500)/10
        /// = 150, so v1 becomes 1850 and v2 becomes 150. Below the threshold, or when reversed,
        /// only the currents are cleared. LED rows use this same handler.
        /// </summary>
        private void Run_Diode(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double v2 = ElmList[i][EV2];
            double i1 = ElmList[i][EI1];
            double i2 = ElmList[i][EI2];

            double c = v1 - v2;
            if (c >= Diogate)
            {
                c = c - Diogate; //0.5V
                c = c / 10;
                v1 -= c / SN;
                v2 += c / SN;
                i1 = -c;
                i2 = -i1;
            }
            else
            {
                i2 = 0;
                i1 = 0;
            }

            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EV2] = v2;
            ElmList[i][EI1] = i1;
            ElmList[i][EI2] = i2;
        }

        /// <summary>
        /// Pulls pin 1 − pin 2 toward X2 / X1 by moving half the gap between the pins each pass.
        /// With X2 = 1000, X1 = 1, v1 = 3000 and v2 = 0, the gap is 2000, so c1 = 1000 and the pins
        /// become 2000 and 1000. X1 must be nonzero.
        /// </summary>
        private void Run_Capacity(ushort i)
        {
            //pins
            double v = ElmList[i][X2];
            double c = ElmList[i][X1];
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];

            //number
            double c1 = v1 - (v2 + v / c);

            c1 = c1 / 2;
            v1 -= c1 / SN;
            v2 += c1 / SN;
            i1 = -c1;
            i2 = -i1;


            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;

            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;
        }

        /// <summary>
        /// Once per step, adds 50 times the half-gap used by Run_Capacity to X2, so the held
        /// difference follows the pins over several steps. With X2 = 0, X1 = 1, v1 = 10 and v2 = 0,
        /// the half-gap is 5 and X2 becomes 250.
        /// </summary>
        private void Tick_Capacity(ushort i)
        {
            //pins
            double v = ElmList[i][X2];
            double c = ElmList[i][X1];
            double v1 = ElmList[i][EV1];
            double v2 = ElmList[i][EV2];

            double v3 = v1 - (v2 + v / c);
            v3 /= 2;
            v += v3 * 50;
            ElmList[i][X2] = v;

        }

        /// <summary>
        /// Pushes pin 1 up and pin 2 down by half of (X2 − EI2) × X1, where X2 is the value saved
        /// by Tick_Inductance. Unlike the other passive handlers, this step is not divided by SN,
        /// and both currents are stored back unchanged.
        /// </summary>
        private void Run_Inductance(ushort i)
        {
            //pins
            double v = ElmList[i][X2];
            double c = ElmList[i][X1];
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];

            //number
            //push
            double q = (v - i2) * c;

            v1 += q / 2;
            v2 -= q / 2;


            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;

            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;
        }

        /// <summary>
        /// Saves pin 2's current divided by X1 into X2 for Run_Inductance; X1 must be nonzero.
        /// </summary>
        private void Tick_Inductance(ushort i)
        {
            //pins
            double v = ElmList[i][X2];
            double c = ElmList[i][X1];
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];

            //number
            //push
            v = i2 / c;

            ElmList[i][X2] = v;
        }

        /// <summary>
        /// Pins 1, 2 and 3 are read as D, S and G. Once D − S reaches Diogate, the excess divided
        /// by 500 is taken from D. A gate term of 60 times that, clamped between 0 and G − S and
        /// then halved, is taken from G, and S receives both. With D = 1500, S = 0 and G = 100: c =
        /// 2, the gate term 120 is clamped to 100 and halved to 50, so D = 1498, G = 50 and S = 52.
        /// </summary>
        private void Run_Triode(ushort i)
        {
            //pins
            double D = ElmList[i][EV1];
            double S = ElmList[i][EV2];
            double G = ElmList[i][EV3];

            double D2S = ElmList[i][EI1];
            double S2D = ElmList[i][EI2];
            double G2S = ElmList[i][EI3];
            //number
            double c = D - S;
            if (c >= Diogate)
            {
                //dev D-S
                c = c - Diogate;
                c = c / Diogate;

                D -= c / SN;
                D2S = -c;
                G2S = c * 60;

                //dev GS
                double h = G - S;
                if (G2S > h)
                    G2S = h;
                if (G2S < 0)
                    G2S = 0;

                //update GS
                G2S /= 2;
                G -= G2S / SN;
                S += (G2S / SN) + c / SN;
                S2D = G2S + c;
                G2S = -G2S;
            }
            else
            {
                //save
                D2S = 0;
                S2D = 0;
                G2S = 0;
            }

            //save
            ElmList[i][EV1] = D;
            ElmList[i][EV2] = S;
            ElmList[i][EV3] = G;

            ElmList[i][EI1] = D2S;
            ElmList[i][EI2] = S2D;
            ElmList[i][EI3] = G2S;
        }

        /// <summary>
        /// When pin 1 is at least pin 2, output pin 3 is linked to pin 4; otherwise it is linked to
        /// pin 5. The link moves half of 1/1000 of the gap each pass, without SN: vp = 5000 and v =
        /// 0 give c = 2.5, so vp becomes 4997.5 and v becomes 2.5.
        /// </summary>
        private void Run_OP_Amp(ushort i)
        {
            //pins
            double v1 = ElmList[i][EV1];
            double v2 = ElmList[i][EV2];
            double v  = ElmList[i][EV3];
            double iout = ElmList[i][EI3];

            double vp = ElmList[i][EV4];
            double ip = ElmList[i][EI4];
            double vn = ElmList[i][EV5];
            double iN = ElmList[i][EI5];

            if (v1 - v2 >= 0)
            {
                double c = vp - v;
                c = c / 1000;

                c = c / 2;
                vp -= c;
                v += c;
                ip = -c;
                iout = -ip;
            }
            else
            {
                double c = vn - v;
                c = c / 1000;

                c = c / 2;
                vn -= c;
                v += c;
                iN = -c;
                iout = -iN;
            }

            //save
            ElmList[i][EV3] = v;
            ElmList[i][EI3] = iout;

            ElmList[i][EV4] = vp;
            ElmList[i][EI4] = ip;
            ElmList[i][EV5] = vn;
            ElmList[i][EI5] = iN;
        }

        /// <summary>
        /// Drives pin 1 to DC when X1 exceeds 0.5 and to 0 otherwise, storing the jump as the pin
        /// current; X1 = 1 with the pin at 4800 gives a current of 200.
        /// </summary>
        private void Run_PinInput(ushort i)
        {
            double v = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            double input1_db = ElmList[i][X1];
            //set input1
            bool input1 = input1_db > 0.5;
            if (input1)
            {
                i1 = DC - v;
                v = DC;
            }
            else
            {
                i1 = -v;
                v = 0;
            }

            //save
            ElmList[i][EV1] = v;
            ElmList[i][EI1] = i1;
        }

        private void Run_PinOutput(ushort i)
        {
            double v = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

        }

        /// <summary>
        /// Same rule as Run_PinInput: X1 above 0.5 drives pin 1 high, otherwise low.
        /// </summary>
        private void Run_Input(ushort i)
        {
            double v = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            double input1_db = ElmList[i][X1];
            //set input1
            bool input1 = input1_db > 0.5;
            if (input1)
            {
                i1 = DC - v;
                v = DC;
            }
            else
            {
                i1 = -v;
                v = 0;
            }

            //save
            ElmList[i][EV1] = v;
            ElmList[i][EI1] = i1;
        }

        /// <summary>
        /// Like Run_Input with X1 inverted: X1 above 0.5 drives pin 1 to 0, otherwise to DC.
        /// </summary>
        private void Run_Input1(ushort i)
        {
            double v = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            double input1_db = ElmList[i][X1];
            //set input1
            bool input1 = input1_db > 0.5;
            input1 = !input1;
            if (input1)
            {
                i1 = DC - v;
                v = DC;
            }
            else
            {
                i1 = -v;
                v = 0;
            }

            //save
            ElmList[i][EV1] = v;
            ElmList[i][EI1] = i1;
        }

        /// <summary>
        /// While pin 3 is above DC_h2, pins 1 and 2 move halfway toward each other, so 4000 and 0
        /// both become 2000; otherwise only their currents are cleared.
        /// </summary>
        private void Run_Trans_双向传输备用(ushort i)
        {
            //pins external
            double v = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            //pins inside
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if (v3 > DC_h2)//STATE
            {
                //update pins
                double c = v - v2;
                c /= 2;
                v -= c;
                v2 += c;
                i1 = -c;
                i2 = -i1;
            }
            else
            {
                i2 = 0;
                i1 = 0;
            }

            //save
            ElmList[i][EV1] = v;
            ElmList[i][EI1] = i1;

            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;

        }


        /// <summary>
        /// While pin 3 is high, pin 2 copies pin 1's logic level, driven to DC or 0. While pin 3 is
        /// low, pin 2 keeps its voltage and only its current is cleared. Pin 1 is only read.
        /// </summary>
        private void Run_Trans(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            //pins inside
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if (v3 > DC_h2)//STATE
            {
                //update pins
                if (I1 > DC_h2)
                {
                    i2 = DC - v2;
                    v2 = DC;
                }
                else
                {
                    i2 = -v2;
                    v2 = 0;
                }
            }
            else
            {
                i2 = 0;
            }

            //save
            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;
        }

        /// <summary>
        /// Pin 2 goes high when pin 1 is at or below DC_h2 and low otherwise; its current records
        /// the jump, for example 5000 when the output rises from 0.
        /// </summary>
        private void Run_Not(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double v2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];

            //update pins
            if (I1 <= DC_h2)
            {
                i2 = DC - v2;
                v2 = DC;
            }
            else
            {
                i2 = -v2;
                v2 = 0;
            }

            //save
            ElmList[i][EV2] = v2;
            ElmList[i][EI2] = i2;
        }

        /// <summary>
        /// All the gates below share one pattern. Inputs count as high above DC_h2; the output pin
        /// (pin 3 for two inputs, pin 4 for three) is set to DC or 0, and its current records the
        /// jump. Input pins are never written here, so their voltages come from C_ComV and other
        /// elements.
        /// </summary>
        private void Run_Or(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if (I1 > DC_h2 || I2 > DC_h2)
            {
                i3 = DC - v3;
                v3 = DC;
            }
            else
            {
                i3 = -v3;
                v3 = 0;
            }

            //save
            ElmList[i][EV3] = v3;
            ElmList[i][EI3] = i3;
        }

        /// <summary>
        /// Pin 3 is high only when both inputs exceed DC_h2; an input of exactly 2500 counts as
        /// low.
        /// </summary>
        private void Run_And(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if (I1 > DC_h2 && I2 > DC_h2)
            {
                i3 = DC - v3;
                v3 = DC;
            }
            else
            {
                i3 = -v3;
                v3 = 0;
            }

            //save
            ElmList[i][EV3] = v3;
            ElmList[i][EI3] = i3;
        }

        /// <summary>
        /// Pin 4 is high if any of pins 1 to 3 exceeds DC_h2.
        /// </summary>
        private void Run_Or3(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double I3 = ElmList[i][EV3];
            double v4 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];

            if (I1 > DC_h2 || I2 > DC_h2 || I3 > DC_h2)
            {
                i4 = DC - v4;
                v4 = DC;
            }
            else
            {
                i4 = -v4;
                v4 = 0;
            }

            //save
            ElmList[i][EV4] = v4;
            ElmList[i][EI4] = i4;
        }

        /// <summary>
        /// Pin 4 is high only when all three inputs exceed DC_h2.
        /// </summary>
        private void Run_And3(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double I3 = ElmList[i][EV3];
            double v4 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];

            if (I1 > DC_h2 && I2 > DC_h2 && I3 > DC_h2)
            {
                i4 = DC - v4;
                v4 = DC;
            }
            else
            {
                i4 = -v4;
                v4 = 0;
            }

            //save
            ElmList[i][EV4] = v4;
            ElmList[i][EI4] = i4;
        }

        /// <summary>
        /// Negated OR: pin 3 is high only when both inputs are at or below DC_h2.
        /// </summary>
        private void Run_OrNot(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if (!((I1 > DC_h2) || (I2 > DC_h2)))
            {
                i3 = DC - v3;
                v3 = DC;
            }
            else
            {
                i3 = -v3;
                v3 = 0;
            }

            //save
            ElmList[i][EV3] = v3;
            ElmList[i][EI3] = i3;
        }

        /// <summary>
        /// Negated AND: pin 3 is low only when both inputs are high.
        /// </summary>
        private void Run_AndNot(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if (!((I1 > DC_h2) && (I2 > DC_h2)))
            {
                i3 = DC - v3;
                v3 = DC;
            }
            else
            {
                i3 = -v3;
                v3 = 0;
            }

            //save
            ElmList[i][EV3] = v3;
            ElmList[i][EI3] = i3;
        }

        /// <summary>
        /// Pin 4 is low only when all three inputs are high.
        /// </summary>
        private void Run_AndNot3(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double I3 = ElmList[i][EV3];
            double v4 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];

            if (!((I1 > DC_h2) && (I2 > DC_h2) && (I3 > DC_h2)))
            {
                i4 = DC - v4;
                v4 = DC;
            }
            else
            {
                i4 = -v4;
                v4 = 0;
            }

            //save
            ElmList[i][EV4] = v4;
            ElmList[i][EI4] = i4;
        }

        /// <summary>
        /// Pin 4 is high only when all three inputs are low.
        /// </summary>
        private void Run_OrNot3(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double I3 = ElmList[i][EV3];
            double v4 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];

            if (!((I1 > DC_h2) || (I2 > DC_h2) || (I3 > DC_h2)))
            {
                i4 = DC - v4;
                v4 = DC;
            }
            else
            {
                i4 = -v4;
                v4 = 0;
            }

            //save
            ElmList[i][EV4] = v4;
            ElmList[i][EI4] = i4;
        }

        /// <summary>
        /// Pin 3 is high when exactly one input is high: 4000 and 1000 give high, while 4000 and
        /// 3000 give low.
        /// </summary>
        private void Run_Xor(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if (!((I1 > DC_h2) == (I2 > DC_h2)))
            {
                i3 = DC - v3;
                v3 = DC;
            }
            else
            {
                i3 = -v3;
                v3 = 0;
            }

            //save
            ElmList[i][EV3] = v3;
            ElmList[i][EI3] = i3;
        }

        /// <summary>
        /// Pin 3 is high when both inputs read the same level, both low included.
        /// </summary>
        private void Run_Xnor(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double v3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            if ((I1 > DC_h2) == (I2 > DC_h2))
            {
                i3 = DC - v3;
                v3 = DC;
            }
            else
            {
                i3 = -v3;
                v3 = 0;
            }

            //save
            ElmList[i][EV3] = v3;
            ElmList[i][EI3] = i3;
        }


        //trigger
        private void Run_TRS(ushort i)
        {
            //pins external
            double O1 = ElmList[i][EV3];
            // Run_TRS drives pin 3 from the stored state in X2 and pin 4 to the opposite level; X2
            // changes only in Tick_TRS, so the outputs hold steady across the relaxation passes.
            double i3 = ElmList[i][EI3];

            double O2 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];

            //number
            double Q = ElmList[i][X2];

            //update pins
            if (Q > DC_h2)
            {
                i3 = DC - O1;
                O1 = DC;
            }
            else
            {
                i3 = -O1;
                O1 = 0;
            }

            if (Q <= DC_h2)
            {
                i4 = DC - O2;
                O2 = DC;
            }
            else
            {
                i4 = -O2;
                O2 = 0;
            }

            //save
            ElmList[i][EV3] = O1;
            ElmList[i][EI3] = i3;

            ElmList[i][EV4] = O2;
            ElmList[i][EI4] = i4;
        }

        /// <summary>
        /// Sets X2 to DC when pin 1 is low and pin 2 is high, and clears it when pin 1 is high and
        /// pin 2 is low; when both read the same level, X2 keeps its value.
        /// </summary>
        private void Tick_TRS(ushort i)
        {
            //pins external
            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double Q = ElmList[i][X2];

            //update pins
            if (I1 <= DC_h2 && I2 > DC_h2)
            {
                Q = DC;
            }

            if (I1 > DC_h2 && I2 <= DC_h2)
            {
                Q = 0;
            }

            //save
            ElmList[i][X2] = Q;
        }

        /// <summary>
        /// Drives pin 3 high when the stored state in X2 exceeds DC_h2, and drives pin 4 to the
        /// opposite level.
        /// </summary>
        private void Run_CP_D(ushort i)
        {
            //pins external
            double O1 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            double O2 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];

            //number
            double Q = ElmList[i][X2];//get Q'

            //update pins
            if (Q > DC_h2)
            {
                i3 = DC - O1;
                O1 = DC;
            }
            else
            {

                i3 = -O1;
                O1 = 0;
            }

            if (Q <= DC_h2)
            {
                i4 = DC - O2;
                O2 = DC;
            }
            else
            {
                i4 = -O2;
                O2 = 0;
            }

            //save
            ElmList[i][EV3] = O1;
            ElmList[i][EI3] = i3;

            ElmList[i][EV4] = O2;
            ElmList[i][EI4] = i4;
        }

        /// <summary>
        /// Samples pin 2 into X2 on a rising edge of pin 1, meaning the previous clock level in X1
        /// is at or below DC_h2 and the current one is above it. X1 is updated on every tick, so a
        /// clock held high gives only one sample. The raw pin voltage is stored, and Run_CP_D
        /// compares it with DC_h2 later.
        /// </summary>
        private void Tick_CP_D(ushort i)
        {
            //pins external
            double D = ElmList[i][EV2];
            double CP = ElmList[i][EV1];
            double OldCP = ElmList[i][X1];
            double Q = ElmList[i][X2];//get Q'

            //update pins
            if (OldCP <= DC_h2 && CP > DC_h2)
                Q = D;

            //save
            ElmList[i][X1] = CP;
            ElmList[i][X2] = Q;
        }

        /// <summary>
        /// Same output rule as Run_CP_D, but on pins 4 and 5.
        /// </summary>
        private void Run_CP_JK(ushort i)
        {
            //pins external
            double O1 = ElmList[i][EV4];
            double i3 = ElmList[i][EI4];

            double O2 = ElmList[i][EV5];
            double i4 = ElmList[i][EI5];

            //number
            double Q = ElmList[i][X2];//get Q'

            //update pins
            if (Q > DC_h2)
            {
                i3 = DC - O1;
                O1 = DC;
            }
            else
            {
                i3 = -O1;
                O1 = 0;
            }

            if (Q <= DC_h2)
            {
                i4 = DC - O2;
                O2 = DC;
            }
            else
            {
                i4 = -O2;
                O2 = 0;
            }

            //save
            ElmList[i][EV4] = O1;
            ElmList[i][EI4] = i3;

            ElmList[i][EV5] = O2;
            ElmList[i][EI5] = i4;
        }

        /// <summary>
        /// Pins 1, 2 and 3 are J, CP and K; X1 holds the previous clock level and X2 holds the
        /// state.
        /// </summary>
        private void Tick_CP_JK(ushort i)
        {
            //pins external
            double J = ElmList[i][EV1];
            double CP = ElmList[i][EV2];
            double K = ElmList[i][EV3];
            double OldCP = ElmList[i][X1];
            double Q = ElmList[i][X2];//get Q'

            //update pins
            if (OldCP <= DC_h2 && CP > DC_h2)
            {
                // On a rising edge: J low with K high clears the state, J high with K low sets it,
                // both high toggles it, and both low keeps it. The three conditions exclude one
                // another, so at most one of them changes Q.
                if (J <= DC_h2 && K > DC_h2)
                {
                    Q = 0;
                }

                if (J > DC_h2 && K <= DC_h2)
                {
                    Q = DC;
                }

                if (J > DC_h2 && K > DC_h2)
                {
                    if (Q > DC_h2)
                        Q = 0;
                    else
                        Q = DC;
                }
            }
            //save
            ElmList[i][X1] = CP;
            ElmList[i][X2] = Q;
        }

        /// <summary>
        /// Puts bits 0 to 7 of the count in X2 onto pins 2 to 9, bit 0 on pin 2; the (int) cast
        /// drops the 0.5 that the tick adds. A count of 5 drives pins 2 and 4 high.
        /// </summary>
        private void Run_QCount8(ushort i)
        {
            //pins external
            double O1 = ElmList[i][EV2];
            double i1 = ElmList[i][EI2];

            double O2 = ElmList[i][EV3];
            double i2 = ElmList[i][EI3];

            double O3 = ElmList[i][EV4];
            double i3 = ElmList[i][EI4];

            double O4 = ElmList[i][EV5];
            double i4 = ElmList[i][EI5];

            double O5 = ElmList[i][EV6];
            double i5 = ElmList[i][EI6];

            double O6 = ElmList[i][EV7];
            double i6 = ElmList[i][EI7];

            double O7 = ElmList[i][EV8];
            double i7 = ElmList[i][EI8];

            double O8 = ElmList[i][EV9];
            double i8 = ElmList[i][EI9];
            //number
            int Q = (int)ElmList[i][X2];//get Q'

            //update pins
            if ((Q & (1 << 0)) != 0)
            {
                i1 = DC - O1;
                O1 = DC;
            }
            else
            {
                i1 = -O1;
                O1 = 0;
            }

            if ((Q & (1 << 1)) != 0)
            {
                i2 = DC - O2;
                O2 = DC;
            }
            else
            {
                i2 = -O2;
                O2 = 0;
            }

            if ((Q & (1 << 2)) != 0)
            {
                i3 = DC - O3;
                O3 = DC;
            }
            else
            {
                i3 = -O3;
                O3 = 0;
            }

            if ((Q & (1 << 3)) != 0)
            {
                i4 = DC - O4;
                O4 = DC;
            }
            else
            {
                i4 = -O4;
                O4 = 0;
            }

            if ((Q & (1 << 4)) != 0)
            {
                i5 = DC - O5;
                O5 = DC;
            }
            else
            {
                i5 = -O5;
                O5 = 0;
            }

            if ((Q & (1 << 5)) != 0)
            {
                i6 = DC - O6;
                O6 = DC;
            }
            else
            {
                i6 = -O6;
                O6 = 0;
            }

            if ((Q & (1 << 6)) != 0)
            {
                i7 = DC - O7;
                O7 = DC;
            }
            else
            {
                i7 = -O7;
                O7 = 0;
            }

            if ((Q & (1 << 7)) != 0)
            {
                i8 = DC - O8;
                O8 = DC;
            }
            else
            {
                i8 = -O8;
                O8 = 0;
            }
            //save
            ElmList[i][EV2] = O1;
            ElmList[i][EI2] = i1;

            ElmList[i][EV3] = O2;
            ElmList[i][EI3] = i2;

            ElmList[i][EV4] = O3;
            ElmList[i][EI4] = i3;

            ElmList[i][EV5] = O4;
            ElmList[i][EI5] = i4;

            ElmList[i][EV6] = O5;
            ElmList[i][EI6] = i5;

            ElmList[i][EV7] = O6;
            ElmList[i][EI7] = i6;

            ElmList[i][EV8] = O7;
            ElmList[i][EI8] = i7;

            ElmList[i][EV9] = O8;
            ElmList[i][EI9] = i8;

        }

        /// <summary>
        /// Counts rising edges of pin 1 into X2, wrapping from 255 to 0.
        /// </summary>
        private void Tick_QCount8(ushort i)
        {
            //pins external
            double CP = ElmList[i][EV1];
            double OldCP = ElmList[i][X1];
            double Q = ElmList[i][X2];//get Q'

            //update pins
            if (OldCP <= DC_h2 && CP > DC_h2)
            {
                int q = (int)Q;
                q += 1;
                q %= 256;
                // Stores the count plus 0.5, so the (int) truncation here and in Run_QCount8 gets
                // the whole count back even if the fixed-point round trip in DLL_Run trims a small
                // fraction. For example, 255 + 1 wraps to 0 and is stored as 0.5.
                Q = q + 0.5;
            }

            //save
            ElmList[i][X1] = CP;
            ElmList[i][X2] = Q;
        }

        /// <summary>
        /// Drives pins 11 to 18 from bits 0 to 7 of the count in X3, the same way Run_QCount8 does.
        /// </summary>
        private void Run_QCount8L(ushort i)
        {
            //pins external
            double O1 = ElmList[i][EV11];
            double i1 = ElmList[i][EI11];

            double O2 = ElmList[i][EV12];
            double i2 = ElmList[i][EI12];

            double O3 = ElmList[i][EV13];
            double i3 = ElmList[i][EI13];

            double O4 = ElmList[i][EV14];
            double i4 = ElmList[i][EI14];

            double O5 = ElmList[i][EV15];
            double i5 = ElmList[i][EI15];

            double O6 = ElmList[i][EV16];
            double i6 = ElmList[i][EI16];

            double O7 = ElmList[i][EV17];
            double i7 = ElmList[i][EI17];

            double O8 = ElmList[i][EV18];
            double i8 = ElmList[i][EI18];
            //number
            int Q = (int)ElmList[i][X3];//get Q'

            //update pins
            if ((Q & (1 << 0)) != 0)
            {
                i1 = DC - O1;
                O1 = DC;
            }
            else
            {
                i1 = -O1;
                O1 = 0;
            }

            if ((Q & (1 << 1)) != 0)
            {
                i2 = DC - O2;
                O2 = DC;
            }
            else
            {
                i2 = -O2;
                O2 = 0;
            }

            if ((Q & (1 << 2)) != 0)
            {
                i3 = DC - O3;
                O3 = DC;
            }
            else
            {
                i3 = -O3;
                O3 = 0;
            }

            if ((Q & (1 << 3)) != 0)
            {
                i4 = DC - O4;
                O4 = DC;
            }
            else
            {
                i4 = -O4;
                O4 = 0;
            }

            if ((Q & (1 << 4)) != 0)
            {
                i5 = DC - O5;
                O5 = DC;
            }
            else
            {
                i5 = -O5;
                O5 = 0;
            }

            if ((Q & (1 << 5)) != 0)
            {
                i6 = DC - O6;
                O6 = DC;
            }
            else
            {
                i6 = -O6;
                O6 = 0;
            }

            if ((Q & (1 << 6)) != 0)
            {
                i7 = DC - O7;
                O7 = DC;
            }
            else
            {
                i7 = -O7;
                O7 = 0;
            }

            if ((Q & (1 << 7)) != 0)
            {
                i8 = DC - O8;
                O8 = DC;
            }
            else
            {
                i8 = -O8;
                O8 = 0;
            }
            //save
            ElmList[i][EV11] = O1;
            ElmList[i][EI11] = i1;

            ElmList[i][EV12] = O2;
            ElmList[i][EI12] = i2;

            ElmList[i][EV13] = O3;
            ElmList[i][EI13] = i3;

            ElmList[i][EV14] = O4;
            ElmList[i][EI14] = i4;

            ElmList[i][EV15] = O5;
            ElmList[i][EI15] = i5;

            ElmList[i][EV16] = O6;
            ElmList[i][EI16] = i6;

            ElmList[i][EV17] = O7;
            ElmList[i][EI17] = i7;

            ElmList[i][EV18] = O8;
            ElmList[i][EI18] = i8;

        }

        /// <summary>
        /// Pin 1 is the count clock and pin 2 the load strobe, with their previous levels in X1 and
        /// X2; pins 3 to 10 are the parallel inputs, and X3 holds the count.
        /// </summary>
        private void Tick_QCount8L(ushort i)
        {
            //pins external
            double CP = ElmList[i][EV1];
            double LD = ElmList[i][EV2];
            double I1 = ElmList[i][EV3];
            double I2 = ElmList[i][EV4];
            double I3 = ElmList[i][EV5];
            double I4 = ElmList[i][EV6];
            double I5 = ElmList[i][EV7];
            double I6 = ElmList[i][EV8];
            double I7 = ElmList[i][EV9];
            double I8 = ElmList[i][EV10];
            double OldCP = ElmList[i][X1];
            double OldLD = ElmList[i][X2];
            double Q = ElmList[i][X3];//get Q'

            //update pins
            if (OldCP <= DC_h2 && CP > DC_h2)
            {
                int q = (int)Q;
                q += 1;
                q %= 256;
                Q = q + 0.5;
            }

            // The load is applied after the count step, so when both edges occur in the same tick
            // the loaded value wins.
            if (OldLD <= DC_h2 && LD > DC_h2)
            {
                int q = 0;
                if (I1 > DC_h2)
                    q |= 1;
                if (I2 > DC_h2)
                    q |= 2;
                if (I3 > DC_h2)
                    q |= 4;
                if (I4 > DC_h2)
                    q |= 8;
                if (I5 > DC_h2)
                    q |= 16;
                if (I6 > DC_h2)
                    q |= 32;
                if (I7 > DC_h2)
                    q |= 64;
                if (I8 > DC_h2)
                    q |= 128;
                // Inputs are weighted from pin 3 = 1 up to pin 10 = 128; pins 3 and 5 high give 5,
                // stored as 5.5.
                Q = q + 0.5;
            }
            //save
            ElmList[i][X1] = CP;
            ElmList[i][X2] = LD;
            ElmList[i][X3] = Q;
        }

        /// <summary>
        /// Drives pins 10 to 17 from bits 0 to 7 of the latched value in X2.
        /// </summary>
        private void Run_Lock8(ushort i)
        {
            //pins external
            double O1 = ElmList[i][EV10];
            double i1 = ElmList[i][EI10];

            double O2 = ElmList[i][EV11];
            double i2 = ElmList[i][EI11];

            double O3 = ElmList[i][EV12];
            double i3 = ElmList[i][EI12];

            double O4 = ElmList[i][EV13];
            double i4 = ElmList[i][EI13];

            double O5 = ElmList[i][EV14];
            double i5 = ElmList[i][EI14];

            double O6 = ElmList[i][EV15];
            double i6 = ElmList[i][EI15];

            double O7 = ElmList[i][EV16];
            double i7 = ElmList[i][EI16];

            double O8 = ElmList[i][EV17];
            double i8 = ElmList[i][EI17];
            //number
            int Q = (int)ElmList[i][X2];//get Q'

            //update pins
            if ((Q & (1 << 0)) != 0)
            {
                i1 = DC - O1;
                O1 = DC;
            }
            else
            {
                i1 = -O1;
                O1 = 0;
            }

            if ((Q & (1 << 1)) != 0)
            {
                i2 = DC - O2;
                O2 = DC;
            }
            else
            {
                i2 = -O2;
                O2 = 0;
            }
           
            if ((Q & (1 << 2)) != 0)
            {
                i3 = DC - O3;
                O3 = DC;
            }
            else
            {
                i3 = -O3;
                O3 = 0;
            }
            
            if ((Q & (1 << 3)) != 0)
            {
                i4 = DC - O4;
                O4 = DC;
            }
            else
            {
                i4 = -O4;
                O4 = 0;
            }
          
            if ((Q & (1 << 4)) != 0)
            {
                i5 = DC - O5;
                O5 = DC;
            }
            else
            {
                i5 = -O5;
                O5 = 0;
            }
           
            if ((Q & (1 << 5)) != 0)
            {
                i6 = DC - O6;
                O6 = DC;
            }
            else
            {
                i6 = -O6;
                O6 = 0;
            }
           
            if ((Q & (1 << 6)) != 0)
            {
                i7 = DC - O7;
                O7 = DC;
            }
            else
            {
                i7 = -O7;
                O7 = 0;
            }
            
            if ((Q & (1 << 7)) != 0)
            {
                i8 = DC - O8;
                O8 = DC;
            }
            else
            {
                i8 = -O8;
                O8 = 0;
            }
            //save
            ElmList[i][EV10] = O1;
            ElmList[i][EI10] = i1;

            ElmList[i][EV11] = O2;
            ElmList[i][EI11] = i2;

            ElmList[i][EV12] = O3;
            ElmList[i][EI12] = i3;

            ElmList[i][EV13] = O4;
            ElmList[i][EI13] = i4;

            ElmList[i][EV14] = O5;
            ElmList[i][EI14] = i5;

            ElmList[i][EV15] = O6;
            ElmList[i][EI15] = i6;

            ElmList[i][EV16] = O7;
            ElmList[i][EI16] = i7;

            ElmList[i][EV17] = O8;
            ElmList[i][EI17] = i8;

        }

        /// <summary>
        /// On a rising edge of pin 1, captures pins 2 to 9 as bits 0 to 7 into X2, plus 0.5 so the
        /// (int) cast in Run_Lock8 recovers the value; between edges, X2 keeps its value.
        /// </summary>
        private void Tick_Lock8(ushort i)
        {
            //pins external
            double CP = ElmList[i][EV1];
            double I1 = ElmList[i][EV2];
            double I2 = ElmList[i][EV3];
            double I3 = ElmList[i][EV4];
            double I4 = ElmList[i][EV5];
            double I5 = ElmList[i][EV6];
            double I6 = ElmList[i][EV7];
            double I7 = ElmList[i][EV8];
            double I8 = ElmList[i][EV9];
            double OldCP = ElmList[i][X1];
            double Q = ElmList[i][X2];//get Q'

            //update pins
            if (OldCP <= DC_h2 && CP > DC_h2)
            {

                int q = 0;
                if (I1 > DC_h2)
                    q |= 1 << 0;
                if (I2 > DC_h2)
                    q |= 1 << 1;
                if (I3 > DC_h2)
                    q |= 1 << 2;
                if (I4 > DC_h2)
                    q |= 1 << 3;
                if (I5 > DC_h2)
                    q |= 1 << 4;
                if (I6 > DC_h2)
                    q |= 1 << 5;
                if (I7 > DC_h2)
                    q |= 1 << 6;
                if (I8 > DC_h2)
                    q |= 1 << 7;
                Q = q + 0.5;
            }
            //save
            ElmList[i][X1] = CP;
            ElmList[i][X2] = Q;
        }

        /// <summary>
        /// Drives pin 1 from the level kept in X2 by Tick_OSC.
        /// </summary>
        private void Run_OSC(ushort i)
        {
            //pins external
            double v1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];

            double v = ElmList[i][X2];

            if (v > DC_h2)
            {
                i1 = DC - v1;
                v1 = DC;
            }
            else
            {
                i1 = -v1;
                v1 = 0;
            }

            //save
            ElmList[i][EV1] = v1;
            ElmList[i][EI1] = i1;

        }

        /// <summary>
        /// X1 sets the rate and X3 counts ticks; X2 flips between 0 and DC each time the count
        /// reaches 50 / X1 ticks.
        /// </summary>
        private void Tick_OSC(ushort i)
        {
            //pins external
            double f = ElmList[i][X1];
            double v1 = ElmList[i][X2];
            double t = ElmList[i][X3];

            // The clamp to 0.001..50 applies to the local copy only; the stored X1 is left as
            // loaded.
            if (f > 50)
                f = 50;
            if (f < 0.001f)
                f = 0.001f;

            // Ticks per half period: X1 = 5 gives m = 10, so the output toggles every 10 ticks and
            // a full cycle takes 20; X1 = 50 gives m = 1 and a toggle on every tick.
            double m = 50 / f;

            t += 1;
            if (t >= m)
            {
                // Subtracting m instead of resetting keeps the remainder when m is fractional:
                // with m = 2.5 the toggles come after 3, 2, 3, 2 ... ticks.
                t -= m;
                if (v1 <= DC_h2)
                {
                    v1 = DC;
                }
                else
                {
                    v1 = 0;
                }
            }
            //save
            ElmList[i][X2] = v1;
            ElmList[i][X3] = t;
        }

        /// <summary>
        /// Uses pins 1 to 8 as an 8-bit address, with pin 1 as the lowest bit, and drives pins 9 to
        /// 16 with the bits of the ROM byte at that address. Pins 1 and 2 high give address 3, and
        /// ROM[3] = 0x81 would drive pins 9 and 16 high.
        /// </summary>
        private void Run_ROM8X8(ushort i)
        {
            //pins external
            double O1 = ElmList[i][EV9];
            double i1 = ElmList[i][EI9];
            double O2 = ElmList[i][EV10];
            double i2 = ElmList[i][EI10];
            double O3 = ElmList[i][EV11];
            double i3 = ElmList[i][EI11];
            double O4 = ElmList[i][EV12];
            double i4 = ElmList[i][EI12];
            double O5 = ElmList[i][EV13];
            double i5 = ElmList[i][EI13];
            double O6 = ElmList[i][EV14];
            double i6 = ElmList[i][EI14];
            double O7 = ElmList[i][EV15];
            double i7 = ElmList[i][EI15];
            double O8 = ElmList[i][EV16];
            double i8 = ElmList[i][EI16];

            double I1 = ElmList[i][EV1];
            double I2 = ElmList[i][EV2];
            double I3 = ElmList[i][EV3];
            double I4 = ElmList[i][EV4];
            double I5 = ElmList[i][EV5];
            double I6 = ElmList[i][EV6];
            double I7 = ElmList[i][EV7];
            double I8 = ElmList[i][EV8];
            //number
            int bn = 0;
            if (I1 > DC_h2)
                bn = bn | (1 << 0);
            if (I2 > DC_h2)
                bn = bn | (1 << 1);
            if (I3 > DC_h2)
                bn = bn | (1 << 2);
            if (I4 > DC_h2)
                bn = bn | (1 << 3);
            if (I5 > DC_h2)
                bn = bn | (1 << 4);
            if (I6 > DC_h2)
                bn = bn | (1 << 5);
            if (I7 > DC_h2)
                bn = bn | (1 << 6);
            if (I8 > DC_h2)
                bn = bn | (1 << 7);
            // The address is at most 255, so only the first 256 ROM bytes are read, the same range
            // GetROM_Code emits.
            int ROMA = (int)ROM[bn];
            //update pins
            if ((ROMA & (1 << 0)) != 0)
            {
                i1 = DC - O1;
                O1 = DC;
            }
            else
            {
                i1 = -O1;
                O1 = 0;
            }

            if ((ROMA & (1 << 1)) != 0)
            {
                i2 = DC - O2;
                O2 = DC;
            }
            else
            {
                i2 = -O2;
                O2 = 0;
            }

            if ((ROMA & (1 << 2)) != 0)
            {
                i3 = DC - O3;
                O3 = DC;
            }
            else
            {
                i3 = -O3;
                O3 = 0;
            }

            if ((ROMA & (1 << 3)) != 0)
            {
                i4 = DC - O4;
                O4 = DC;
            }
            else
            {
                i4 = -O4;
                O4 = 0;
            }

            if ((ROMA & (1 << 4)) != 0)
            {
                i5 = DC - O5;
                O5 = DC;
            }
            else
            {
                i5 = -O5;
                O5 = 0;
            }

            if ((ROMA & (1 << 5)) != 0)
            {
                i6 = DC - O6;
                O6 = DC;
            }
            else
            {
                i6 = -O6;
                O6 = 0;
            }

            if ((ROMA & (1 << 6)) != 0)
            {
                i7 = DC - O7;
                O7 = DC;
            }
            else
            {
                i7 = -O7;
                O7 = 0;
            }

            if ((ROMA & (1 << 7)) != 0)
            {
                i8 = DC - O8;
                O8 = DC;
            }
            else
            {
                i8 = -O8;
                O8 = 0;
            }

            //save
            ElmList[i][EV9] = O1;
            ElmList[i][EI9] = i1;

            ElmList[i][EV10] = O2;
            ElmList[i][EI10] = i2;

            ElmList[i][EV11] = O3;
            ElmList[i][EI11] = i3;

            ElmList[i][EV12] = O4;
            ElmList[i][EI12] = i4;

            ElmList[i][EV13] = O5;
            ElmList[i][EI13] = i5;

            ElmList[i][EV14] = O6;
            ElmList[i][EI14] = i6;

            ElmList[i][EV15] = O7;
            ElmList[i][EI15] = i7;

            ElmList[i][EV16] = O8;
            ElmList[i][EI16] = i8;
        }


        /// <summary>
        /// Reads pins 1 to 4 and pins 5 to 8 as two 4-bit numbers, with the first pin of each as
        /// the lowest bit, and drives pin 9 high only when the first number is strictly greater.
        /// Inside this method, the locals X1 to X4 hide the class slot constants of the same names.
        /// </summary>
        private void Run_CMP(ushort i)
        {
            //pins external
            double X1 = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double X2 = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];
            double X3 = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];
            double X4 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];

            double Y1 = ElmList[i][EV5];
            double i5 = ElmList[i][EI5];
            double Y2 = ElmList[i][EV6];
            double i6 = ElmList[i][EI6];
            double Y3 = ElmList[i][EV7];
            double i7 = ElmList[i][EI7];
            double Y4 = ElmList[i][EV8];
            double i8 = ElmList[i][EI8];

            double Gt = ElmList[i][EV9];
            double I9 = ElmList[i][EI9];
            //number
            int X = 0;
            // Pins 1 and 3 high give X = 5; against Y = 4 pin 9 goes high, and against Y = 5 it
            // goes low.
            if (X1 > DC_h2) X |= 1;
            if (X2 > DC_h2) X |= 2;
            if (X3 > DC_h2) X |= 4;
            if (X4 > DC_h2) X |= 8;

            int Y = 0;
            if (Y1 > DC_h2) Y |= 1;
            if (Y2 > DC_h2) Y |= 2;
            if (Y3 > DC_h2) Y |= 4;
            if (Y4 > DC_h2) Y |= 8;

            //update pins
            if (X > Y)
            {
                I9 = DC - Gt;
                Gt = DC;
            }
            else
            {
                I9 = -Gt;
                Gt = 0;
            }

            //save
            ElmList[i][EV9] = Gt;
            ElmList[i][EI9] = I9;
        }

        /// <summary>
        /// Pins 1, 2 and 3 form a number from 0 to 7, with pin 1 as the lowest bit, and exactly one
        /// of pins 4 to 11 is driven high while the rest go low. Pins 1 and 3 high give 5, so pin 9
        /// (Q5) goes high.
        /// </summary>
        private void Run_DCD38(ushort i)
        {
            //pins external
            double A = ElmList[i][EV1];
            double i1 = ElmList[i][EI1];
            double B = ElmList[i][EV2];
            double i2 = ElmList[i][EI2];
            double C = ElmList[i][EV3];
            double i3 = ElmList[i][EI3];

            double Q0 = ElmList[i][EV4];
            double i4 = ElmList[i][EI4];
            double Q1 = ElmList[i][EV5];
            double i5 = ElmList[i][EI5];
            double Q2 = ElmList[i][EV6];
            double i6 = ElmList[i][EI6];
            double Q3 = ElmList[i][EV7];
            double i7 = ElmList[i][EI7];
            double Q4 = ElmList[i][EV8];
            double i8 = ElmList[i][EI8];
            double Q5 = ElmList[i][EV9];
            double i9 = ElmList[i][EI9];
            double Q6 = ElmList[i][EV10];
            double i10 = ElmList[i][EI10];
            double Q7 = ElmList[i][EV11];
            double i11 = ElmList[i][EI11];
            //number
            int num = 0;
            if (A > DC_h2) num |= 1;
            if (B > DC_h2) num |= 2;
            if (C > DC_h2) num |= 4;

            int out_ = 0;
            switch (num)
            {
                case 0:
                    out_ = 1 << 0;
                    break;
                case 1:
                    out_ = 1 << 1;
                    break;
                case 2:
                    out_ = 1 << 2;
                    break;
                case 3:
                    out_ = 1 << 3;
                    break;
                case 4:
                    out_ = 1 << 4;
                    break;
                case 5:
                    out_ = 1 << 5;
                    break;
                case 6:
                    out_ = 1 << 6;
                    break;
                case 7:
                    out_ = 1 << 7;
                    break;
                // num is built from three bits, so it is always 0 to 7 and this branch is never
                // taken.
                default:
                    break;
            }

            //update pins
            if ((out_ & (1 << 0)) != 0)
            {
                i4 = DC - Q0;
                Q0 = DC;
            }
            else
            {
                i4 = -Q0;
                Q0 = 0;
            }

            if ((out_ & (1 << 1)) != 0)
            {
                i5 = DC - Q1;
                Q1 = DC;
            }
            else
            {
                i5 = -Q1;
                Q1 = 0;
            }

            if ((out_ & (1 << 2)) != 0)
            {
                i6 = DC - Q2;
                Q2 = DC;
            }
            else
            {
                i6 = -Q2;
                Q2 = 0;
            }

            if ((out_ & (1 << 3)) != 0)
            {
                i7 = DC - Q3;
                Q3 = DC;
            }
            else
            {
                i7 = -Q3;
                Q3 = 0;
            }

            if ((out_ & (1 << 4)) != 0)
            {
                i8 = DC - Q4;
                Q4 = DC;
            }
            else
            {
                i8 = -Q4;
                Q4 = 0;
            }

            if ((out_ & (1 << 5)) != 0)
            {
                i9 = DC - Q5;
                Q5 = DC;
            }
            else
            {
                i9 = -Q5;
                Q5 = 0;
            }

            if ((out_ & (1 << 6)) != 0)
            {
                i10 = DC - Q6;
                Q6 = DC;
            }
            else
            {
                i10 = -Q6;
                Q6 = 0;
            }

            if ((out_ & (1 << 7)) != 0)
            {
                i11 = DC - Q7;
                Q7 = DC;
            }
            else
            {
                i11 = -Q7;
                Q7 = 0;
            }

            //save
            ElmList[i][EV4] = Q0;
            ElmList[i][EI4] = i4;

            ElmList[i][EV5] = Q1;
            ElmList[i][EI5] = i5;

            ElmList[i][EV6] = Q2;
            ElmList[i][EI6] = i6;

            ElmList[i][EV7] = Q3;
            ElmList[i][EI7] = i7;

            ElmList[i][EV8] = Q4;
            ElmList[i][EI8] = i8;

            ElmList[i][EV9] = Q5;
            ElmList[i][EI9] = i9;

            ElmList[i][EV10] = Q6;
            ElmList[i][EI10] = i10;

            ElmList[i][EV11] = Q7;
            ElmList[i][EI11] = i11;
        }

    }
}
