/*
 * Dialog for editing a two-voice score in numbered notation. Run loads the value into two TNodeSet
 * voices, shows the form modally and, on OK, rebuilds the value from title, description and each
 * voice's Save text. Each edit changes TNode statics, voice volumes or the selected note and then
 * calls RefreshScore, which lays out both voices, resizes the picture box and repaints. Playback
 * steps both voices on one timer, one time unit per tick, through c_MIDI.Music, and OK, Cancel,
 * Quit and closing all stop it first.
 */
namespace n_MusicForm
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using n_SG;
	using n_Main;
	using n_Node;
	using n_TNodeSet;
	using n_VersionConvert;

	//音乐变量的乐谱编辑窗口: 两个声部的简谱, 乐谱的值为 "V1 标题;说明\n声部1\n声部2"
	public class MusicForm : Form
	{
		TNodeSet Set0, Set1;
		/// <summary>
		/// Set while code fills controls, so HeadChanged and NoteChanged ignore the change events
		/// this raises.
		/// </summary>
		bool isLoading;

		TextBox textBoxTitle, textBoxMes;
		ComboBox comboBoxDoEqual, comboBoxFen, comboBoxTime;
		NumericUpDown numericPiN, numericTimeTick, numericVolume0, numericVolume1, numericLevel;
		RadioButton radioSet0, radioSet1;
		CheckBox checkBoxFlat, checkBoxLianYin;
		Button buttonPlay;
		PictureBox pictureBoxScore;
		Label labelMes;
		Timer PlayTimer;

		//播放时每个声部当前音符剩下的时值
		int[] PlayRemain = new int[2];

		/// <summary>
		/// The selected index is the key offset TNode.DoEqual, which playback adds to every tone.
		/// </summary>
		static string[] DoEqualName = { "1=C", "1=#C", "1=D", "1=#D", "1=E", "1=F", "1=#F", "1=G", "1=#G", "1=A", "1=#A", "1=B" };
		static int[] FenValue = { 1, 2, 4, 8 };
		/// <summary>
		/// Durations in time units in the same order as TimeName, so comboBoxTime's index maps
		/// straight across. A dotted value is the plain one plus half, e.g. 96 = 64 + 32.
		/// </summary>
		static int[] TimeValue = { 128, 96, 64, 48, 32, 24, 16, 12, 8, 6, 4, 3, 2, 1 };
		static string[] TimeName = { "全音符", "附点二分音符", "二分音符", "附点四分音符", "四分音符", "附点八分音符", "八分音符",
			"附点十六分音符", "十六分音符", "附点三十二分音符", "三十二分音符", "附点六十四分音符", "六十四分音符", "一百二十八分音符" };
		//简谱数字 1-7 在一个八度中的半音位置
		static int[] DigitTone = { 0, 0, 2, 4, 5, 7, 9, 11 };

		public MusicForm(object Owner, bool Standalone)
		{
			this.Text = "乐谱编辑";
			this.Width = 1000;
			this.Height = 640;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.KeyPreview = true;
			this.KeyDown += new KeyEventHandler(MusicFormKeyDown);
			this.FormClosing += new FormClosingEventHandler(MusicFormFormClosing);

			Set0 = new TNodeSet(0);
			Set1 = new TNodeSet(1);
			// The selection and its callback are static and shared by both voices, so a selection
			// in either one reaches SelChanged here.
			TNodeSet.d_SelChanged = new TNodeSet.D_SelChanged(SelChanged);

			PlayTimer = new Timer();
			PlayTimer.Tick += new EventHandler(PlayTimerTick);

			pictureBoxScore = new PictureBox();
			pictureBoxScore.Name = "pictureBoxScore";
			pictureBoxScore.BackColor = Color.White;
			pictureBoxScore.Paint += new PaintEventHandler(ScorePaint);
			pictureBoxScore.MouseMove += new MouseEventHandler(ScoreMouseMove);
			pictureBoxScore.MouseDown += new MouseEventHandler(ScoreMouseDown);
			pictureBoxScore.MouseUp += new MouseEventHandler(ScoreMouseUp);
			Panel p = new Panel();
			p.Dock = DockStyle.Fill;
			p.AutoScroll = true;
			p.BackColor = Color.White;
			p.Controls.Add(pictureBoxScore);
			Controls.Add(p);

			labelMes = new Label();
			labelMes.Dock = DockStyle.Bottom;
			labelMes.Height = 24;
			labelMes.ForeColor = Color.Red;
			Controls.Add(labelMes);

			//第二行: 输入和修改音符, 播放, 确定
			FlowLayoutPanel r2 = NewRow();
			radioSet0 = new RadioButton();
			radioSet0.Text = "声部1";
			radioSet0.AutoSize = true;
			radioSet0.Checked = true;
			r2.Controls.Add(radioSet0);
			radioSet1 = new RadioButton();
			radioSet1.Text = "声部2";
			radioSet1.AutoSize = true;
			r2.Controls.Add(radioSet1);
			// Octave 1 to 9, default 5, becomes the octave*12 part of a note's tone in AddNote.
			numericLevel = AddNumber(r2, "八度", 1, 9, 5);
			checkBoxFlat = AddCheck(r2, "降半音");
			AddLabel(r2, "时值");
			comboBoxTime = AddCombo(r2, TimeName, 130);
			// Index 4 is the quarter note, 32 units.
			comboBoxTime.SelectedIndex = 4;
			comboBoxTime.SelectedIndexChanged += new EventHandler(NoteChanged);
			checkBoxLianYin = AddCheck(r2, "连音");
			checkBoxLianYin.CheckedChanged += new EventHandler(NoteChanged);
			for(int i = 0; i <= 7; i++) {
				// The button text is the digit that DigitClick parses back; 0 adds a rest.
				Button b = AddButton(r2, i.ToString(), new EventHandler(DigitClick));
				b.Width = 28;
			}
			AddButton(r2, "删除", new EventHandler(DeleteClick));
			buttonPlay = AddButton(r2, "播放", new EventHandler(PlayClick));
			buttonPlay.Name = "buttonPlay";
			AddButton(r2, "确定", new EventHandler(OKClick)).Name = "buttonOK";
			AddButton(r2, "取消", new EventHandler(CancelClick));

			//第一行: 标题, 说明, 调号, 拍号, 时值单位, 两个声部的音量
			FlowLayoutPanel r1 = NewRow();
			AddLabel(r1, "标题");
			textBoxTitle = AddText(r1, "textBoxTitle", 120);
			AddLabel(r1, "说明");
			textBoxMes = AddText(r1, "textBoxMes", 160);
			AddLabel(r1, "调");
			comboBoxDoEqual = AddCombo(r1, DoEqualName, 60);
			numericPiN = AddNumber(r1, "拍号", 1, 15, 4);
			AddLabel(r1, "/");
			comboBoxFen = AddCombo(r1, new string[] { "1", "2", "4", "8" }, 45);
			// Milliseconds per time unit, used as the playback timer interval.
			numericTimeTick = AddNumber(r1, "时值单位", 1, 255, 25);
			numericVolume0 = AddNumber(r1, "音量1", 0, 127, 127);
			numericVolume1 = AddNumber(r1, "音量2", 0, 127, 127);
			comboBoxDoEqual.SelectedIndexChanged += new EventHandler(HeadChanged);
			comboBoxFen.SelectedIndexChanged += new EventHandler(HeadChanged);
			numericPiN.ValueChanged += new EventHandler(HeadChanged);
			numericTimeTick.ValueChanged += new EventHandler(HeadChanged);
			numericVolume0.ValueChanged += new EventHandler(HeadChanged);
			numericVolume1.ValueChanged += new EventHandler(HeadChanged);
		}

		#region 界面元素
		FlowLayoutPanel NewRow()
		{
			FlowLayoutPanel r = new FlowLayoutPanel();
			r.Dock = DockStyle.Top;
			r.Height = 34;
			r.Padding = new Padding(4);
			Controls.Add(r);
			return r;
		}

		void AddLabel(FlowLayoutPanel r, string t)
		{
			Label l = new Label();
			l.Text = t;
			l.AutoSize = true;
			l.Margin = new Padding(6, 6, 0, 0);
			r.Controls.Add(l);
		}

		TextBox AddText(FlowLayoutPanel r, string Name, int Width)
		{
			TextBox t = new TextBox();
			t.Name = Name;
			t.Width = Width;
			r.Controls.Add(t);
			return t;
		}

		ComboBox AddCombo(FlowLayoutPanel r, string[] Items, int Width)
		{
			ComboBox c = new ComboBox();
			c.DropDownStyle = ComboBoxStyle.DropDownList;
			c.Width = Width;
			c.Items.AddRange(Items);
			r.Controls.Add(c);
			return c;
		}

		NumericUpDown AddNumber(FlowLayoutPanel r, string t, int Min, int Max, int Value)
		{
			AddLabel(r, t);
			NumericUpDown n = new NumericUpDown();
			n.Minimum = Min;
			n.Maximum = Max;
			n.Value = Value;
			n.Width = 50;
			r.Controls.Add(n);
			return n;
		}

		CheckBox AddCheck(FlowLayoutPanel r, string t)
		{
			CheckBox c = new CheckBox();
			c.Text = t;
			c.AutoSize = true;
			r.Controls.Add(c);
			return c;
		}

		Button AddButton(FlowLayoutPanel r, string t, EventHandler e)
		{
			Button b = new Button();
			b.Text = t;
			b.AutoSize = true;
			b.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			b.Click += e;
			r.Controls.Add(b);
			return b;
		}
		#endregion

		//编辑一个乐谱, 返回修改后的值, 取消时返回 null
		public string Run(string Value)
		{
			Open(Value);
			if(ShowDialog() != DialogResult.OK) {
				return null;
			}
			// The saved value is "V1 title;description" on the first line, followed by one line
			// per voice.
			return "V1 " + textBoxTitle.Text + ";" + textBoxMes.Text + "\n" + Set0.Save() + "\n" + Set1.Save();
		}

		//停止播放并关闭窗口
		public void Quit()
		{
			StopPlay();
			if(Visible) {
				DialogResult = DialogResult.Cancel;
			}
		}

		void Open(string Value)
		{
			bool Old = false;
			// An empty value starts a new score with a default title and no voice lines. A V0
			// value is converted, and the voices are told it came from the old format.
			if(Value == null || Value == "") {
				Value = "V1 我的音乐";
			}
			else if(VersionConvert.GetVersion(Value) == "V0") {
				Value = VersionConvert.Get(Value);
				Old = true;
			}
			string[] Line = Value.Split('\n');

			// Defaults are set before the voices are opened, and the controls are filled
			// afterwards from TNode and the voice volumes, so the form shows whatever values the
			// opened text leaves behind.
			TNode.DoEqual = 0;
			TNode.TimeTick = 25;
			TNode.PiN = 4;
			TNode.Fen = 4;
			Set0.Volume = 127;
			Set1.Volume = 127;
			OpenSet(Set0, Line, 1, Old);
			OpenSet(Set1, Line, 2, Old);
			TNodeSet.SelectedTNode = null;

			// Stops the control changes below from being written back through HeadChanged.
			isLoading = true;
			textBoxTitle.Text = VersionConvert.GetTitle(Line[0]);
			textBoxMes.Text = VersionConvert.GetMes(Line[0]);
			// A key outside 0 to 11, or a Fen that is not 1, 2, 4 or 8 (IndexOf gives -1), leaves
			// that list with no selection.
			comboBoxDoEqual.SelectedIndex = TNode.DoEqual >= 0 && TNode.DoEqual < 12 ? TNode.DoEqual : -1;
			comboBoxFen.SelectedIndex = Array.IndexOf(FenValue, TNode.Fen);
			numericPiN.Value = Limit(numericPiN, TNode.PiN);
			numericTimeTick.Value = Limit(numericTimeTick, TNode.TimeTick);
			numericVolume0.Value = Limit(numericVolume0, Set0.Volume);
			numericVolume1.Value = Limit(numericVolume1, Set1.Volume);
			isLoading = false;
			RefreshScore();
		}

		void OpenSet(TNodeSet s, string[] Line, int i, bool Old)
		{
			// PlayIndex -1 marks the voice as not playing. A missing or blank voice line empties
			// the voice.
			s.PlayIndex = -1;
			if(i < Line.Length && Line[i].Trim() != "") {
				s.Open(Line[i], Old);
			}
			else {
				s.Clear();
			}
		}

		/// <summary>
		/// Clamps to the control's range, because NumericUpDown.Value throws for a value outside
		/// Minimum..Maximum; a TimeTick of 300, for example, is shown as 255.
		/// </summary>
		static decimal Limit(NumericUpDown n, int v)
		{
			if(v < n.Minimum) return n.Minimum;
			if(v > n.Maximum) return n.Maximum;
			return v;
		}

		//重新排列两个声部: 每个声部排一个小节, 然后两个声部的下一小节从同一位置开始
		void RefreshScore()
		{
			// Only ErrorMessage is cleared here.
			Program.ErrorMessage = "";
			Set0.StartRefreshSize();
			Set1.StartRefreshSize();
			// An empty voice counts as laid out from the start.
			bool Ok0 = Set0.TNodeListLength == 0;
			bool Ok1 = Set1.TNodeListLength == 0;
			// Each inner loop advances its voice until it finishes or ends a bar (isPerNoteEnd).
			// While both voices are unfinished, their next bars start at the larger CX, so CX
			// values of 300 and 340 both become 340. Once one voice is done, the other is laid out
			// alone.
			while(!Ok0 || !Ok1) {
				while(!Ok0) {
					Ok0 = Set0.RefreshSizeOk();
					if(Set0.isPerNoteEnd) break;
				}
				while(!Ok1) {
					Ok1 = Set1.RefreshSizeOk();
					if(Set1.isPerNoteEnd) break;
				}
				if(!Ok0 && !Ok1) {
					int x = Math.Max(Set0.CX, Set1.CX);
					Set0.CX = x;
					Set1.CX = x;
				}
			}
			// 600 by 300 is the minimum canvas; GetSize widens it to cover every note plus 40 to
			// the right and 70 below.
			int w = 600;
			int h = 300;
			GetSize(Set0, ref w, ref h);
			GetSize(Set1, ref w, ref h);
			pictureBoxScore.Size = new Size(w, h);
			ShowMessage();
			pictureBoxScore.Invalidate();
		}

		void GetSize(TNodeSet s, ref int w, ref int h)
		{
			for(int i = 0; i < s.TNodeListLength; i++) {
				TNode n = s.TNodeList[i];
				w = Math.Max(w, n.X + n.Width + 40);
				h = Math.Max(h, n.Y + n.Height + 70);
			}
		}

		void ShowMessage()
		{
			labelMes.Text = Program.ErrorMessage != "" ? Program.ErrorMessage : Program.TimeWarning;
		}

		TNodeSet GetSet()
		{
			// A selected note decides the voice, overriding the radio buttons.
			if(TNodeSet.SelectedTNode != null) {
				return TNodeSet.SelectedTNode.owner;
			}
			return radioSet0.Checked ? Set0 : Set1;
		}

		#region 编辑
		//在选中的音符后边 (没有选中时在当前声部的最后) 添加一个音符, 0 为休止符
		void AddNote(int Digit)
		{
			int Tone = 0;
			if(Digit != 0) {
				// Example: octave 5, digit 3 and flat give 5*12 + 4 - 1 = 63. The octave minimum
				// of 1 keeps every pitch above 0, leaving 0 for a rest.
				Tone = (int)numericLevel.Value * 12 + DigitTone[Digit];
				if(checkBoxFlat.Checked) Tone--;
			}
			int Time = TimeValue[comboBoxTime.SelectedIndex];
			TNodeSet s = GetSet();
			// With no selection the note is appended and then selected, so the next digit goes
			// through the s.Add branch.
			if(TNodeSet.SelectedTNode != null) {
				s.Add(Tone, Time);
			}
			else {
				s.AddEnd(Tone, Time, false);
				TNodeSet.SelectedTNode = s.TNodeList[s.TNodeListLength - 1];
			}
			RefreshScore();
		}

		void DeleteNote()
		{
			if(TNodeSet.SelectedTNode != null) {
				// Deletion goes through the selected note's own voice.
				TNodeSet.SelectedTNode.owner.Delete();
				RefreshScore();
			}
		}

		//选中一个音符时, 把它的声部, 时值和连音显示出来
		void SelChanged()
		{
			TNode n = TNodeSet.SelectedTNode;
			if(n != null) {
				// Keeps NoteChanged from writing the displayed values back onto the note that was
				// just selected.
				isLoading = true;
				radioSet0.Checked = n.owner == Set0;
				radioSet1.Checked = n.owner == Set1;
				int i = Array.IndexOf(TimeValue, n.Time);
				// A duration not found in TimeValue leaves the combo box on its previous choice.
				if(i != -1) comboBoxTime.SelectedIndex = i;
				checkBoxLianYin.Checked = n.LianYin;
				isLoading = false;
			}
			pictureBoxScore.Invalidate();
		}

		//修改选中音符的时值和连音标志
		void NoteChanged(object sender, EventArgs e)
		{
			TNode n = TNodeSet.SelectedTNode;
			if(isLoading || n == null) return;
			n.Time = TimeValue[comboBoxTime.SelectedIndex];
			n.LianYin = checkBoxLianYin.Checked;
			RefreshScore();
		}

		void HeadChanged(object sender, EventArgs e)
		{
			if(isLoading) return;
			// A -1 selection keeps the previous key or note value instead of indexing the tables
			// with -1.
			if(comboBoxDoEqual.SelectedIndex != -1) TNode.DoEqual = comboBoxDoEqual.SelectedIndex;
			if(comboBoxFen.SelectedIndex != -1) TNode.Fen = FenValue[comboBoxFen.SelectedIndex];
			TNode.PiN = (int)numericPiN.Value;
			TNode.TimeTick = (int)numericTimeTick.Value;
			Set0.Volume = (int)numericVolume0.Value;
			Set1.Volume = (int)numericVolume1.Value;
			RefreshScore();
		}

		void DigitClick(object sender, EventArgs e)
		{
			AddNote(int.Parse(((Button)sender).Text));
		}

		void DeleteClick(object sender, EventArgs e)
		{
			DeleteNote();
		}

		//在乐谱上: 数字键 0-7 添加音符, Delete 删除选中的音符
		void MusicFormKeyDown(object sender, KeyEventArgs e)
		{
			// KeyPreview lets the form see keys first. While a text or number box has focus,
			// digits, Delete and Back are left to that box instead of editing the score.
			if(ActiveControl is TextBox || ActiveControl is NumericUpDown) return;
			if(e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D7) {
				// Keys.D0 to D7 are consecutive, so subtracting D0 gives the digit 0 to 7; 8 and 9
				// are not handled.
				AddNote(e.KeyCode - Keys.D0);
				e.Handled = true;
			}
			else if(e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad7) {
				AddNote(e.KeyCode - Keys.NumPad0);
				e.Handled = true;
			}
			else if(e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back) {
				DeleteNote();
				e.Handled = true;
			}
		}

		void OKClick(object sender, EventArgs e)
		{
			StopPlay();
			DialogResult = DialogResult.OK;
		}

		void CancelClick(object sender, EventArgs e)
		{
			StopPlay();
			DialogResult = DialogResult.Cancel;
		}

		void MusicFormFormClosing(object sender, FormClosingEventArgs e)
		{
			StopPlay();
		}
		#endregion

		#region 乐谱显示和鼠标
		void ScorePaint(object sender, PaintEventArgs e)
		{
			SG.SetObject(e.Graphics);
			// Voice 1 is drawn before voice 2, so voice 2 draws over it where they overlap.
			Set0.Draw();
			Set1.Draw();
			SG.SetPreObject();
			ShowMessage();
		}

		void ScoreMouseMove(object sender, MouseEventArgs e)
		{
			PointF p = new PointF(e.X, e.Y);
			Set0.MouseMove(p);
			Set1.MouseMove(p);
			pictureBoxScore.Invalidate();
		}

		void ScoreMouseDown(object sender, MouseEventArgs e)
		{
			PointF p = new PointF(e.X, e.Y);
			Set0.MouseMove(p);
			Set1.MouseMove(p);
			// Voice 2 is asked only when voice 1 returns null, and a null from both clears the
			// selection.
			TNode n = Set0.MouseDown(p);
			if(n == null) {
				n = Set1.MouseDown(p);
			}
			TNodeSet.SelectedTNode = n;
			// Taking focus off any text box lets MusicFormKeyDown handle digit keys again.
			ActiveControl = null;
		}

		void ScoreMouseUp(object sender, MouseEventArgs e)
		{
			PointF p = new PointF(e.X, e.Y);
			Set0.MouseUp(p);
			Set1.MouseUp(p);
		}
		#endregion

		#region 播放
		//每个时值单位 (TimeTick 毫秒) 走一步, 两个声部同时播放
		void PlayClick(object sender, EventArgs e)
		{
			// The same button toggles, so a press while the timer runs stops playback.
			if(PlayTimer.Enabled) {
				StopPlay();
				return;
			}
			// PlayIndex -1 with nothing remaining makes the first tick start each voice at note 0.
			Set0.PlayIndex = -1;
			Set1.PlayIndex = -1;
			PlayRemain[0] = 0;
			PlayRemain[1] = 0;
			// Math.Max keeps the interval at 1 or more, because Timer.Interval rejects smaller
			// values and TNode.TimeTick is not clamped when a score is loaded.
			PlayTimer.Interval = Math.Max(1, TNode.TimeTick);
			PlayTimer.Enabled = true;
			buttonPlay.Text = "停止";
		}

		void PlayTimerTick(object sender, EventArgs e)
		{
			bool End0 = PlayStep(Set0);
			bool End1 = PlayStep(Set1);
			// Playback stops only when both voices have finished; the shorter voice stays silent
			// until then.
			if(End0 && End1) {
				StopPlay();
			}
			pictureBoxScore.Invalidate();
		}

		//播放声部的一个时值单位, 声部播放完时返回 true
		bool PlayStep(TNodeSet s)
		{
			// A new note starts only when the previous one's units are used up. A quarter note
			// (32) is started and counted down on the same tick, so it lasts 32 ticks in all.
			if(PlayRemain[s.Channel] == 0) {
				// PlayIndex at or past the count means this voice already ended on an earlier
				// tick.
				if(s.PlayIndex >= s.TNodeListLength) {
					return true;
				}
				TNode Last = s.PlayIndex >= 0 ? s.TNodeList[s.PlayIndex] : null;
				s.PlayIndex++;
				TNode Next = s.PlayIndex < s.TNodeListLength ? s.TNodeList[s.PlayIndex] : null;
				//连音: 和下一个相同的音连起来, 不重新发音
				bool Tie = Last != null && Next != null && Last.LianYin && Last.Tone == Next.Tone;
				// For a tie, both the stop and the new start are skipped, so the sound carries on.
				// Rests (Tone 0) never send sound commands, and DoEqual is added so that the
				// closed tone matches the one that was started.
				if(Last != null && Last.Tone != 0 && !Tie) {
					c_MIDI.Music.CloseSound(s.Channel, Last.Tone + TNode.DoEqual);
				}
				// After the last note PlayIndex equals the count, which the check above catches on
				// later ticks.
				if(Next == null) {
					return true;
				}
				if(Next.Tone != 0 && !Tie) {
					c_MIDI.Music.PlaySound(s.Channel, Next.Tone + TNode.DoEqual, s.Volume);
				}
				PlayRemain[s.Channel] = Next.Time;
			}
			PlayRemain[s.Channel]--;
			return false;
		}

		void StopPlay()
		{
			// With the timer already off this returns at once, so the FormClosing call that
			// follows OK or Cancel does nothing more.
			if(!PlayTimer.Enabled) {
				return;
			}
			PlayTimer.Enabled = false;
			StopSet(Set0);
			StopSet(Set1);
			buttonPlay.Text = "播放";
			pictureBoxScore.Invalidate();
		}

		void StopSet(TNodeSet s)
		{
			// The note at PlayIndex is the one last started or tied into, so closing its tone ends
			// the sound for this voice.
			if(s.PlayIndex >= 0 && s.PlayIndex < s.TNodeListLength && s.TNodeList[s.PlayIndex].Tone != 0) {
				c_MIDI.Music.CloseSound(s.Channel, s.TNodeList[s.PlayIndex].Tone + TNode.DoEqual);
			}
			s.PlayIndex = -1;
		}
		#endregion
	}
}
