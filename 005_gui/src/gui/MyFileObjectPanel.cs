/*
 * Builds the floating property panel for one MyFileObject. The constructor places the name box and
 * the fixed buttons at the top. It then stacks the extension controls, one row per variable and
 * the event buttons, passing a running height h2 by ref through the Add helpers so each section
 * starts below the previous one. The final h2 becomes the panel height. Handlers write edits
 * straight back into the owner, or open editor dialogs stored on G that are created on first use.
 * Name and variable edits are checked and rolled back under ignoreTextChanged, and clicking an
 * event inserts a linked EventIns/CondiEndIns pair into the owner's object list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using n_Debug;
using n_MyPanel;
using n_MyButton;
using n_GUICommon;
using n_EventIns;
using n_CondiEndIns;
using n_MyTextBox;
using n_MyLabel;
using n_Language;
using n_EventLink;
using n_MyFileObject;
using n_HardModule;
using n_UIModule;
using n_SG_MySprite;

namespace n_MyFileObjectPanel 
{
	public class MyFileObjectPanel:MyPanel
	{
		/// <summary>
		/// The object being edited; the constructor dereferences it immediately and every handler
		/// reads and writes through it, so it must be set before use.
		/// </summary>
		public MyFileObject owner = null;
		
		public MyTextBox NameTextBox;
		public MyButton DeleteButton;
		public MyButton RolLeftButton;
		public MyButton RolRightButton;
		public MyButton SwapButton;
		public MyButton MesButton;
		public MyButton ExampleButton;
		
		/// <summary>
		/// Each array is sized to the owner's EventList or VarList length, and each control's iMes
		/// holds its row index, which the handlers use to find the matching row in the owner.
		/// </summary>
		private MyButton[] EventButtonList;
		private MyButton[] EventDeleteList;
		private MyLabel[] VarLabelList;
		private MyTextBox[] VarTextBoxList;
		
		public MyFileObjectPanel(MyFileObject h)
		{
			owner = h;
			
			// Alpha 200 makes the panel background partly transparent.
			BackBrush = new SolidBrush(Color.FromArgb(200,160,180,190));
			
			NameTextBox = new MyTextBox(this,owner.Name);
			NameTextBox.isName = true;
			NameTextBox.X = 95;
			NameTextBox.Y = 5;
			NameTextBox.Width = 110;
			NameTextBox.MyTextChanged += NameTextBoxTextChanged;
			AddControl(NameTextBox);
			
			DeleteButton = new MyButton(this);
			DeleteButton.Text = Language.MFP_Delete;
			DeleteButton.X = 5;
			DeleteButton.Y = 40;
			DeleteButton.ForeColor = Color.OrangeRed;
			DeleteButton.FrameColor = Color.OrangeRed;
			DeleteButton.hForeColor = Color.OrangeRed;
			DeleteButton.hFrameColor = Color.OrangeRed;
			DeleteButton.MyMouseDown += DeleteButtonMouseDown;
			AddControl(DeleteButton);
					
			RolLeftButton = new MyButton(this);
			RolLeftButton.Text = Language.MFP_Left;
			RolLeftButton.X = 55;
			RolLeftButton.Y = 40;
			RolLeftButton.FrameColor = Color.Blue;
			RolLeftButton.hForeColor = Color.Blue;
			RolLeftButton.hFrameColor = Color.Blue;
			RolLeftButton.MyMouseDown += RolLeftButtonMouseDown;
			// The rotate buttons are built for every owner but only added when the owner is a
			// HardModule; their handlers cast owner to HardModule, so they must not be reachable
			// otherwise.
			if(owner is HardModule) AddControl(RolLeftButton);
			
			RolRightButton = new MyButton(this);
			RolRightButton.Text = Language.MFP_Right;
			RolRightButton.X = 105;
			RolRightButton.Y = 40;
			RolRightButton.FrameColor = Color.Blue;
			RolRightButton.hForeColor = Color.Blue;
			RolRightButton.hFrameColor = Color.Blue;
			RolRightButton.MyMouseDown += RolRightButtonMouseDown;
			if(owner is HardModule) AddControl(RolRightButton);
			
			// SwapButton stays null unless owner.CanSwap, and even then it is only shown for a
			// HardModule.
			if(owner.CanSwap)
			{
				SwapButton = new MyButton(this);
				SwapButton.Text = Language.MFP_Swap;
				SwapButton.X = 155;
				SwapButton.Y = 40;
				SwapButton.FrameColor = Color.Blue;
				SwapButton.hForeColor = Color.Blue;
				SwapButton.hFrameColor = Color.Blue;
				SwapButton.MyMouseDown += SwapButtonMouseDown;
				if(owner is HardModule) AddControl(SwapButton);
			}
			
			MesButton = new MyButton(this);
			MesButton.Text = Language.MFP_Mes;
			MesButton.X = 5;
			MesButton.Y = 5;
			MesButton.Height = 25;
			MesButton.BackColor = Color.LightGreen;
			MesButton.FrameColor = Color.Green;
			MesButton.hForeColor = Color.Green;
			MesButton.hBackColor = Color.White;
			MesButton.hFrameColor = Color.Green;
			MesButton.MyMouseDown += MesButtonMouseDown;
			AddControl(MesButton);
			
			ExampleButton = new MyButton(this);
			ExampleButton.Text = Language.MFP_Example;
			ExampleButton.X = 50;
			ExampleButton.Y = 5;
			ExampleButton.Height = 25;
			ExampleButton.BackColor = Color.LightGreen;
			ExampleButton.FrameColor = Color.Green;
			ExampleButton.hForeColor = Color.Green;
			ExampleButton.hBackColor = Color.White;
			ExampleButton.hFrameColor = Color.Green;
			ExampleButton.MyMouseDown += ExampleButtonMouseDown;
			AddControl(ExampleButton);
			
			// 80 starts the sections below the button rows at Y 5 and Y 40; after the three
			// sections the accumulated value becomes Height, while Width stays fixed at 210.
			int h2 = 80;
			if(owner is UIModule)
			{
				AddUIModuleEXList(ref h2);
			}
			else
			{
				AddHardModuleEXList(ref h2);
			}
			
			AddVarList(ref h2);
			
			AddEventList(ref h2);
			
			Width = 210;
			Height = h2;
		}
		
		/// <summary>
		/// Each VarList row holds the current value in [0], a '_'-separated descriptor in [1] and
		/// the label text in column GetLC(). In the descriptor, att[1] is the type, att[2] the
		/// default and an optional att[3] is appended to the label; for example "a_uint8_10_ms"
		/// gives type uint8, default "10" and a label suffix "(ms)".
		/// </summary>
		private void AddVarList(ref int StartHeight)
		{
			int c = owner.VarList.Length;
			VarLabelList = new MyLabel[c];
			VarTextBoxList = new MyTextBox[c];
			
			for(int i=0;i<c;i++)
			{
				string ss = owner.VarList[i][owner.GetLC()];
				
				VarLabelList[i] = new MyLabel(this,ss);
				VarLabelList[i].X = 5;
				VarLabelList[i].Y = StartHeight;
				VarLabelList[i].Width = 140;
				VarLabelList[i].iMes = i;
				AddControl(VarLabelList[i]);
				
				string stype = owner.VarList[i][1];
				string[] att = stype.Split('_');
				string var_type = att[1];
				
				// Only these types get an editable number box; any other type shows a message and
				// leaves VarTextBoxList[i] null, but the row still takes its 30 pixels.
				if(var_type == "int8" || var_type == "int16" ||
					var_type == "int32" || var_type == "fix" ||
					var_type == "uint8" || var_type == "uint16" || 
					var_type == "uint32" || var_type == "bit")
				{
					VarTextBoxList[i] = new MyTextBox(this,owner.VarList[i][0]);
					VarTextBoxList[i].isNumber = true;
					VarTextBoxList[i].X = 120;
					VarTextBoxList[i].Y = StartHeight;
					VarTextBoxList[i].Width = 80;
					VarTextBoxList[i].iMes = i;
					VarTextBoxList[i].MyTextChanged = VarTextBoxTextChanged;
					AddControl(VarTextBoxList[i]);
					// An empty stored value is replaced by the descriptor default, so merely
					// opening the panel writes defaults into the owner.
					if(owner.VarList[i][0] == "")
					{
						owner.VarList[i][0] = att[2];
						VarTextBoxList[i].Text = owner.VarList[i][0];
					}
				}
				else
				{
					MessageBox.Show("<AddVarList> 未处理的类型: " + var_type);
				}
				
				if(att.Length >= 4)
				{
					VarLabelList[i].Text += "("+att[3]+")";
				}
				StartHeight += 30;
			}
		}
		
		/// <summary>
		/// With more than 8 events the buttons go into two columns 98 wide at X 5 and 108, and the
		/// height only advances after a right-hand button. For 9 events that gives 4 full rows plus
		/// a lone left button, and the check after the loop adds the last 25, for 125 in total; 8
		/// events in one column give 200.
		/// </summary>
		private void AddEventList(ref int StartHeight)
		{
			int c = owner.EventList.Length;
			EventButtonList = new MyButton[c];
			EventDeleteList = new MyButton[c];
			
			int w = 200;
			bool twoColumn = false;
			if(c>8)
			{
				twoColumn = true;
				w = 98;
			}
			
			int startX = 5;
			for(int i=0;i<c;i++)
			{
				string ss = owner.EventList[i][owner.GetLC()];
				
				EventButtonList[i] = new MyButton(this);
				EventButtonList[i].Text = ss;
				EventButtonList[i].X = startX;
				EventButtonList[i].Y = StartHeight;
				EventButtonList[i].Width = w;
				EventButtonList[i].iMes = i;
				// Plain assignment replaces any handler already on the button rather than adding
				// one.
				EventButtonList[i].MyMouseDown = EventButtonMouseDown;
				AddControl(EventButtonList[i]);
				
				if(twoColumn)
				{
					if(startX == 5)startX = 108;
					else
					{
						startX = 5;
						StartHeight += 25;
					}
				}
				else
				{
					StartHeight += 25;
				}
			}
			if(twoColumn && startX!=5)
			{
				StartHeight += 25;
			}
		}
		
		/// <summary>
		/// Colour, font and text entries share one row, moving sx right by each control's width
		/// plus 5. Each "button+" entry drops to its own full-width row, labelled with the text
		/// after '+'. Unrecognised entries are reported through Warning.BUG. A null list returns
		/// without adding any height; otherwise 30 is added at the end for the last row.
		/// </summary>
		private void AddUIModuleEXList(ref int StartHeight)
		{
			UIModule ui = (UIModule)owner;
			
			string[] EXList = ui.UIModuleEXList;
			if(EXList==null)return;
			
			float sx = 5;
			
			for(int i=0;i<EXList.Length;i++)
			{
				if(EXList[i] == "背景颜色")
				{
					MyButton b = new MyButton(this);
					b.BackColor = ui.BackColor;
					b.hBackColor = ui.BackColor;
					b.Text = "背景";
					b.X = sx;
					b.Y = StartHeight;
					b.Height = 25;
					b.MyMouseDown = BackColorButtonMouseDown;
					AddControl(b);
					sx += b.Width + 5;
				}
				else if(EXList[i] == "边框颜色")
				{
					MyButton b1 = new MyButton(this);
					b1.BackColor = ui.FrameColor;
					b1.hBackColor = ui.FrameColor;
					b1.Text = "边框";
					b1.X = sx;
					b1.Y = StartHeight;
					b1.Height = 25;
					b1.MyMouseDown = FrameColorButtonMouseDown;
					AddControl(b1);
					sx += b1.Width + 5;
				}
				else if(EXList[i] == "文字颜色")
				{
					MyButton b0 = new MyButton(this);
					b0.BackColor = ui.ForeColor;
					b0.hBackColor = ui.ForeColor;
					b0.Text = "文字";
					b0.X = sx;
					b0.Y = StartHeight;
					b0.Height = 25;
					b0.MyMouseDown = ForeColorButtonMouseDown;
					AddControl(b0);
					sx += b0.Width + 5;
				}
				else if(EXList[i] == "字体")
				{
					MyButton b = new MyButton(this);
					b.Text = "字体";
					b.X = sx;
					b.Y = StartHeight;
					b.Height = 25;
					b.MyMouseDown = FontButtonMouseDown;
					AddControl(b);
					sx += b.Width + 5;
				}
				else if(EXList[i] == "文字")
				{
					MyTextBox t = new MyTextBox(this,owner.Text);
					t.X = sx;
					t.Y = StartHeight;
					t.Width = 80;
					t.MyTextChanged = EXTextBoxTextChanged;
					AddControl(t);
					sx += t.Width + 5;
				}
				else if(EXList[i].StartsWith("button+"))
				{
					string[] h = EXList[i].Split('+');
					MyButton be = new MyButton(this);
					be.BackColor = Color.LightGreen;
					// The height grows before the button is placed, so it lands below the inline
					// row; the final += 30 then clears it for the next section.
					StartHeight += 30;
					be.X = 5;
					be.Y = StartHeight;
					be.Width = 200;
					be.Height = 25;
					be.Text = h[1];
					be.MyMouseDown = ExtendButtonMouseDown;
					AddControl(be);
				}
				else
				{
					Warning.BUG("未处理的控件属性: " + EXList[i]);
				}
			}
			StartHeight += 30;
		}
		
		/// <summary>
		/// Reads the same UIModuleEXList field from the HardModule but handles only "button+"
		/// entries; anything else is ignored without warning.
		/// </summary>
		private void AddHardModuleEXList(ref int StartHeight)
		{
			HardModule hard = (HardModule)owner;
			
			string[] EXList = hard.UIModuleEXList;
			if(EXList==null)return;
			
			for(int i=0;i<EXList.Length;i++)
			{
				if(EXList[i].StartsWith("button+"))
				{
					string[] h = EXList[i].Split('+');
					MyButton be = new MyButton(this);
					be.BackColor = Color.LightGreen;
					StartHeight += 30;
					be.X = 5;
					be.Y = StartHeight;
					be.Width = 200;
					be.Height = 25;
					be.Text = h[1];
					be.MyMouseDown = ExtendButtonMouseDown;
					AddControl(be);
				}
			}
			StartHeight += 30;
		}
		
		/// <summary>
		/// Copies the whole box text into owner.Text on every change.
		/// </summary>
		private void EXTextBoxTextChanged(object sender)
		{
			MyTextBox t = (MyTextBox)sender;
			owner.Text = t.Text;
		}
		
		/// <summary>
		/// The colour handlers share one pattern: on OK the chosen colour goes to the button's
		/// normal and hover backgrounds, so the button previews it, and to the UIModule; Cancel
		/// changes nothing.
		/// </summary>
		private void BackColorButtonMouseDown(object sender)
		{
			ColorDialog ColorSelect = new ColorDialog();
			if(ColorSelect.ShowDialog() == DialogResult.OK)
			{
				((MyButton)sender).BackColor = ColorSelect.Color;
				((MyButton)sender).hBackColor = ColorSelect.Color;
				((UIModule)owner).BackColor = ColorSelect.Color;
			}
		}
		
		private void FrameColorButtonMouseDown(object sender)
		{
			ColorDialog ColorSelect = new ColorDialog();
			if(ColorSelect.ShowDialog() == DialogResult.OK)
			{
				((MyButton)sender).BackColor = ColorSelect.Color;
				((MyButton)sender).hBackColor = ColorSelect.Color;
				((UIModule)owner).FrameColor = ColorSelect.Color;
			}
		}
		
		private void ForeColorButtonMouseDown(object sender)
		{
			ColorDialog ColorSelect = new ColorDialog();
			if(ColorSelect.ShowDialog() == DialogResult.OK)
			{
				((MyButton)sender).BackColor = ColorSelect.Color;
				((MyButton)sender).hBackColor = ColorSelect.Color;
				((UIModule)owner).ForeColor = ColorSelect.Color;
			}
		}
		
		private void FontButtonMouseDown(object sender)
		{
			// The dialog opens with the current font, and the font is replaced only on OK.
			FontDialog ColorSelect = new FontDialog();
			ColorSelect.Font = ((UIModule)owner).TextFont;
			DialogResult d = ColorSelect.ShowDialog();
			if(d == DialogResult.OK)
			{
				((UIModule)owner).TextFont = ColorSelect.Font;
			}
		}
		
		/// <summary>
		/// Dispatches first on owner.ImageName and only then on the button text, so the text checks
		/// apply only when no ImageName branch matches. In most branches a null result from the
		/// editor leaves ExtendValue unchanged.
		/// </summary>
		private void ExtendButtonMouseDown(object sender)
		{
			MyButton b = (MyButton)sender;
			if(owner.ImageName == "SYS_Keyboard")
			{
				if(G.KeyboardBox == null)
				{
					G.KeyboardBox = new n_KeyboardForm.KeyboardForm();
				}
				string r = G.KeyboardBox.Run(owner.ExtendValue);
				if(r!=null)
				{
					owner.ExtendValue = r;
				}
			}
			else if(owner.ImageName == "MIDI")
			{
				if(G.YSelectBox == null)
				{
					G.YSelectBox = new n_YSelectForm.YSelectForm();
				}
				string r = G.YSelectBox.Run();
				if(r!=null)
				{
					owner.ExtendValue = r;
				}
			}
			else if(owner.ImageName == "Sound")
			{
				// Each chosen file is appended with a '*' terminator, so picking "a.wav" then
				// "b.wav" gives "a.wav*b.wav*". Cancelling the dialog clears the whole list.
				string r = OpenFile();
				if(r!=null)
				{
					owner.ExtendValue += r + "*";
				}
				else
				{
					owner.ExtendValue = "";
				}
			}
			else if(owner.ImageName == "ControlPad")
			{
				if(G.ControlSetBox == null)
				{
					G.ControlSetBox = new n_ControlSetForm.ControlSetForm();
				}
				string r = G.ControlSetBox.Run(owner.ExtendValue);
				if(r!=null)
				{
					owner.ExtendValue = r;
				}
			}
			else if(owner.ImageName == "ImagePanel")
			{
				if(G.ImagePanelSetBox == null)
				{
					G.ImagePanelSetBox = new n_ImagePanelSetForm.ImagePanelSetForm();
				}
				string r = G.ImagePanelSetBox.Run(owner.ExtendValue);
				if(r!=null)
				{
					owner.ExtendValue = r;
				}
			}
			else if(owner.ImageName == "OpenCV")
			{
				// Returns with no editor, which also keeps the unknown-type message from
				// appearing.
				return;
			}
			else if(owner.ImageName == "Sprite")
			{
				if(G.SpriteSetBox == null)
				{
					G.SpriteSetBox = new n_SpriteSetForm.SpriteSetForm();
				}
				// The owner must be a UIModule whose myControl is a MySprite, or these casts
				// throw.
				string r = G.SpriteSetBox.Run((MySprite)((UIModule)owner).myControl, owner.ExtendValue);
				if(r!=null)
				{
					owner.ExtendValue = r;
				}
			}
			else if(owner.ImageName == "Date")
			{
				// Date modules carry two extension buttons, told apart only by their text.
				if(b.Text == "设置存储位置")
				{
					string ss = G.extendEXPBox.Run("?memory");
					if(ss!=null)
					{
						// Drops everything up to and including the first space; with no space
						// IndexOf gives -1 and nothing is removed. If the rest does not contain
						// the marker text, spaces become dots, so "x a b" is stored as "a.b".
						ss = ss.Remove(0,ss.IndexOf(' ') + 1);
						if(ss.IndexOf("默认") != -1)
						{
							owner.ExtendValue = "";
						}
						else
						{
							owner.ExtendValue = ss.Replace(' ','.');
						}
					}
				}
				if(b.Text == "设置当前时间")
				{
					if(G.timeEXPBox == null)
					{
						G.timeEXPBox = new n_timeEXPForm.timeEXPForm();
					}
					string r = G.timeEXPBox.Run(false,null);
					if(r!=null)
					{
						// The time goes to ExtendValue1, kept apart from the storage location in
						// ExtendValue.
						owner.ExtendValue1 = r;
					}
				}
			}
			else if(b.Text == "装载ROM数据")
			{
				n_CCEngine.CCEngine.LoadROM();
			}
			else if(b.Text == "绑定芯片引脚")
			{
				if(G.PinBox == null)
				{
					G.PinBox = new n_PinForm.PinForm();
				}
				string r = G.PinBox.Run(owner.ExtendValue);
				if(r!=null)
				{
					owner.ExtendValue = r;
				}
			}
			else
			{
				MessageBox.Show("未知的对象类型: " + owner.ImageName);
			}
		}
		
		/// <summary>
		/// Returns the chosen path relative to G.ccode.FilePath when it starts with that prefix,
		/// otherwise the full path, or null on cancel. For example, with FilePath "C:\p\" the file
		/// "C:\p\snd\a.wav" yields "snd\a.wav". An unsaved file (isStartFile) gets a notice and no
		/// initial folder.
		/// </summary>
		private string OpenFile()
		{
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			openFileDialog1.Filter = "所有类型文件 | *.*";
			openFileDialog1.Title = "请选择文件";
			if(G.ccode.isStartFile == false)//文件已存在磁盘
			{
				openFileDialog1.InitialDirectory = G.ccode.FilePath;
			}
			else
			{
				string s = "您的这个文件尚未保存到电脑硬盘上, 所以无法设置图片资源的默认文件夹,\n";
				s += "强烈建议您先保存一下这个文件到电脑上, 再选择图片路径, 这样方便系统记录您的默认文件夹.\n";
				s += "否则系统将会使用全局文件路径记录, 这样会导致您的vex程序复制到其他目录后运行异常.\n";
				MessageBox.Show(s);
			}
			DialogResult d = openFileDialog1.ShowDialog();
			if(d == DialogResult.OK)
			{
				if(openFileDialog1.FileName.ToString().StartsWith(G.ccode.FilePath))
				{
					return openFileDialog1.FileName.ToString().Remove(0,G.ccode.FilePath.Length);
				}
				else
				{
					return openFileDialog1.FileName.ToString();
				}
			}
			return null;
		}
		
		/// <summary>
		/// Null text is ignored. A rejected value is put back with ignoreTextChanged set so the
		/// reset does not re-enter this handler; an accepted one is stored in column 0 of the row
		/// given by iMes.
		/// </summary>
		private void VarTextBoxTextChanged(object sender)
		{
			MyTextBox t = (MyTextBox)sender;
			
			if(t.Text != null)
			{
				string OldName = owner.VarList[t.iMes][0];
				string NewName = t.Text;
				
				if(isNumberError(OldName, NewName))
				{
					t.ignoreTextChanged = true;
					t.Text = OldName;
					t.ignoreTextChanged = false;
				}//检测变量名称错误
				else owner.VarList[t.iMes][0] = t.Text;
			}
		}
		
		/// <summary>
		/// Column 0 empty means the event has no entry yet. The first click names it Name_label,
		/// creates an EventIns and a CondiEndIns linked both as start/end and as next/previous,
		/// adds both to the object list and records an ELNote keyed by column 2. Later clicks
		/// create nothing. Both paths clear the highlight and MouseOnObject.
		/// </summary>
		private void EventButtonMouseDown(object sender)
		{//新的突发事件(在GPanel ELLIST里没有找到录入记录对应的C语言<入口>名称)
			MyButton b = (MyButton)sender;
			int i = b.iMes;
			string ss = owner.EventList[i][owner.GetLC()];
			if(owner.EventList[i][0] == "")
			{//查看EventList的模块是否已注册条件开始(在GPanel -> ELLIST里没有记录该模块指针, 入口, 描述三者的组合信息)
				owner.EventList[i][0] = owner.Name + "_" + ss;//输入C语言<入口>名称
				//instant.................................................................
				EventIns e = new EventIns();
				e.isNewTick = 3;
				e.SetUserValue(GUICommon.SearchName(G.CGPanel),null,owner.EventList[i][0],0,0,0,true);
				owner.myObjectList.Add(e);
				//instantEnd.............................................................
				CondiEndIns condiend = new CondiEndIns();
				condiend.SetUserValue(GUICommon.SearchName(G.CGPanel),null,200,280,0);
				condiend.isNewTick = 3;
				condiend.CanLinked = false;
				condiend.InsStart = e;
				owner.myObjectList.Add(condiend);
				//instantAlignment..........................................................
				e.InsEnd = condiend;
				//insertConnection..........................................................
				e.NextIns = condiend;
				condiend.PreIns = e;

				ELNote t = new ELNote(owner.Name, owner.EventList[i][2], owner.EventList[i][0]);
				owner.myObjectList.GPanel.EL.Add(t);
			}
			owner.isHighLight = false;
			owner.myObjectList.MouseOnObject = null;
		}
		
		/// <summary>
		/// Removes the first EventIns whose EventEntry matches this row's entry. It then clears
		/// column 0, so the next click on the event creates fresh blocks, hides the row's delete
		/// button and drops the ELNote for this owner and column 2. It is refused in simulation
		/// mode.
		/// </summary>
		private void EventDeleteMouseDown(object sender)
		{
			if(G.SimulateMode)
			{
				Warning.WarningMessage = "仿真模式下无法删除模块, 请先结束仿真";
				return;
			}
			MyButton b = (MyButton)sender;
			int i = b.iMes;
			string s = owner.EventList[i][0];
			for(int h=0;h<owner.myObjectList.MLength;h++)
			{
				if(owner.myObjectList.ModuleList[h] == null)continue;
				if( owner.myObjectList.ModuleList[h] is EventIns)
				{
					EventIns ins = (EventIns)owner.myObjectList.ModuleList[h];
					if(ins.EventEntry == s)
					{
						ins.Remove();
						break;
					}
				}
			}
			owner.EventList[i][0] = "";
			EventDeleteList[i].Visible = false;
			owner.myObjectList.GPanel.EL.Delete(owner, owner.EventList[i][2]);
		}
		
		/// <summary>
		/// After a rename passes isNameError, the owner and CGPanel are updated and every
		/// registered event entry is rebuilt with the new prefix, so "led1_X" becomes "led2_X" when
		/// "led1" is renamed "led2". Empty entries stay empty; a rejected name is restored without
		/// re-entering this handler.
		/// </summary>
		private void NameTextBoxTextChanged(object sender)
		{
			if(NameTextBox.Text!=null)
			{
				string OldName = owner.Name;
				string NewName = NameTextBox.Text;
				
				if(isNameError(OldName, NewName))
				{
					NameTextBox.ignoreTextChanged = true;
					NameTextBox.Text = OldName;
					NameTextBox.ignoreTextChanged = false;
				}//检测变量名称错误
				else
				{
					owner.Name = NewName;
					G.CGPanel.RenameModule(owner,false,OldName,NewName);
					for(int i=0;i<owner.EventList.Length;i++)
					{
						string s = owner.EventList[i][0];
						if(s=="")continue;
						owner.EventList[i][0] = owner.Name + "_" + owner.EventList[i][owner.GetLC()];
					}
				}
			}
		}
		
		/// <summary>
		/// Refused in simulation mode; otherwise it needs OK in the confirmation box. After
		/// removal, CGPanel re-runs its resource error check.
		/// </summary>
		private void DeleteButtonMouseDown(object sender)
		{
			if(G.SimulateMode)
			{
				Warning.WarningMessage = "仿真模式下无法删除模块, 请先结束仿真";
				return;
			}
			if(MessageBox.Show("您确定删除当前组件吗?","组件删除确认",MessageBoxButtons.OKCancel)== DialogResult.OK)
			{
				owner.Remove();
				G.CGPanel.RefreshResourceError();
			}
		}
		
		/// <summary>
		/// Rol(-1) here and Rol(1) in the right-hand handler; modules with a PackOwner are refused
		/// with a message instead of rotating.
		/// </summary>
		private void RolLeftButtonMouseDown(object sender)
		{
			HardModule hard = (HardModule)owner;
			if(hard.PackOwner !=null)
			{
				System.Windows.Forms.MessageBox.Show("组合类模块不支持旋转", "提示");
				return;
			}
			((HardModule)owner).Rol(-1);
		}
		
		private void RolRightButtonMouseDown(object sender)
		{
			HardModule hard = (HardModule)owner;
			if(hard.PackOwner !=null)
			{
				System.Windows.Forms.MessageBox.Show("组合类模块不支持旋转", "提示");
				return;
			}
			((HardModule)owner).Rol(1);
		}
		
		private void SwapButtonMouseDown(object sender)
		{
			((HardModule)owner).Swap();
		}
		
		private void MesButtonMouseDown(object sender)
		{
			G.DescriptionBox.Run(owner);
		}
		
		/// <summary>
		/// The example form is created on first use and reused afterwards.
		/// </summary>
		private void ExampleButtonMouseDown(object sender)
		{
			if(G.ExampleBox== null)
			{
				G.ExampleBox = new n_ExampleForm.ExampleForm();
			}
			G.ExampleBox.Run(owner);
		}
	}
}
