/*
 * Tests the TNodeSet score model and the MusicForm editor. Scores are opened from comma-separated
 * number text, laid out, edited through raised mouse and key events, and saved back. RunWith
 * starts a WinForms timer before the blocking Run call, so the edit actions fire once the form's
 * loop is running; each action ends with OK or Quit so that Run returns. Playback is checked from
 * the midiOutShortMsg lines recorded in the file named by WINMM_RECORD.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using n_Main;
using n_MusicForm;
using n_Node;
using n_TNodeSet;
using n_VersionConvert;
using Xunit;

namespace linkboy.Tests
{
	public class MusicTests
	{
		/// <summary>
		/// The expected edit result is built by replacing "62,32," and "55,64," in these voices, so
		/// each must occur exactly once.
		/// </summary>
		const string Voice0 = "254,0,25,253,68,127,100,126,0,60,32,62,32,64,32,65,32,";
		const string Voice1 = "254,0,25,253,68,127,80,126,0,48,64,55,64,";

		[Fact]
		public void ScoreOpenedAndSavedRoundTrips()
		{
			var s = new TNodeSet(0);
			// 0x3c is accepted on input and saved back as decimal 60.
			s.Open("254,2,30,253,52,127,90,126,0,0x3c,16,190,16,0,32,", false);
			Assert.Equal("254,2,30,253,52,127,90,126,0,60,16,190,16,0,32,", s.Save());
			Assert.True(s.TNodeList[1].LianYin);
			Assert.Equal(62, s.TNodeList[1].Tone);

			//a V0 score (byte list, tones 6 higher) becomes V1
			string v1 = VersionConvert.Get("0xfe,66,0xfc,32,0xff");
			Assert.Equal("V1 我的音乐\n66,32,", v1);
			s.Open(v1.Split('\n')[1], true);
			// The notes are the line after the V1 header; opened with true, tone 66 comes out as
			// 60.
			Assert.Equal(60, s.TNodeList[0].Tone);

			//a V0 score of 501 notes
			v1 = VersionConvert.Get(string.Join(",", System.Linq.Enumerable.Repeat("0xfe,66,0xfc,32", 501)));
			s.Open(v1.Split('\n')[1], true);
			// Checks that conversion and opening keep every one of the 501 notes.
			Assert.Equal(501, s.TNodeListLength);
		}

		[Fact]
		public void BarOverItsLengthSetsTimeErrorAndEighthBarStartsANewRow()
		{
			var s = new TNodeSet(0);
			s.Open("254,0,25,253,68,127,100,126,0,60,128,60,128,60,128,60,128,60,128,60,128,60,128,60,32,60,32,60,32,60,64,", false);
			s.StartRefreshSize();
			// Layout runs until RefreshSizeOk reports done; StartRefreshSize must be called first.
			while (!s.RefreshSizeOk()) { }
			for (int i = 0; i < 10; i++)
				Assert.False(s.TNodeList[i].TimeError);
			Assert.True(s.TNodeList[10].TimeError);
			Assert.StartsWith("第10个音符时值超出了一个小节", Program.TimeWarning);
			// Node 7 opens a new row, at x 20 and y 170.
			Assert.Equal(new[] { 20, 170 }, new[] { s.TNodeList[7].X, s.TNodeList[7].Y });
			Assert.Equal(13 * 3, s.TNodeList[10].Width);
		}

		static void Raise(Control c, string on, EventArgs e)
		{
			// Calls the protected On... handler by reflection, so the control reacts as if
			// WinForms had raised the event.
			typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
		}

		//runs the form on the value and drives it from a timer once it is shown
		static string RunWith(MusicForm f, string value, Action<MusicForm> act)
		{
			// A WinForms timer, so Tick runs on the UI thread inside the loop that Run enters; it
			// stops itself so act runs once.
			var t = new Timer { Interval = 50 };
			t.Tick += (o, e) => { t.Stop(); act(f); };
			t.Start();
			// Run blocks until act closes the form, then returns the edited score text.
			return f.Run(value);
		}

		static T Find<T>(MusicForm f, string name) where T : Control
		{
			// Searches child controls recursively and takes the first match; it throws if no
			// control has that name.
			return (T)f.Controls.Find(name, true)[0];
		}

		[Fact]
		public void RunOnATwoVoiceScoreReturnsItEdited()
		{
			var f = new MusicForm(null, false);
			string got = RunWith(f, "V1 小星星;儿歌\n" + Voice0 + "\n" + Voice1, m =>
			{
				var score = Find<PictureBox>(m, "pictureBoxScore");
				//click the 2nd note of voice 1, key in a 5 after it
				Raise(score, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 40, 70, 0));
				Raise(m, "OnKeyDown", new KeyEventArgs(Keys.D5));
				//click the last note of voice 2 and delete it
				Raise(score, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 55, 120, 0));
				Raise(m, "OnKeyDown", new KeyEventArgs(Keys.Delete));
				Find<TextBox>(m, "textBoxTitle").Text = "小星星2";
				Find<Button>(m, "buttonOK").PerformClick();
			});
			// Key 5 inserted 67,32 after 62,32 and Delete removed 55,64; the title before ';'
			// changed and the part after it stayed.
			Assert.Equal("V1 小星星2;儿歌\n" + Voice0.Replace("62,32,", "62,32,67,32,") + "\n" + Voice1.Replace("55,64,", ""), got);

			// The same form is reused on an empty value; Quit makes Run return null.
			Assert.Null(RunWith(f, "", m => m.Quit()));
		}

		[Fact]
		public void PlaybackSendsTheNotesToMidi()
		{
			string rec = Path.GetTempFileName();
			Environment.SetEnvironmentVariable("WINMM_RECORD", rec);
			try
			{
				var f = new MusicForm(null, false);
				RunWith(f, "V1 a;\n254,2,1,253,68,127,100,126,0,60,4,0,4,\n254,2,1,253,68,127,80,126,0,48,8,", m =>
				{
					var play = Find<Button>(m, "buttonPlay");
					play.PerformClick();
					// Waits up to about two seconds for the button to read 播放 again, pumping
					// messages so playback can update it.
					for (int i = 0; i < 200 && play.Text != "播放"; i++)
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(10);
					}
					m.Quit();
				});
				// In a MIDI short message the low byte is the status (9n note on, 8n note off,
				// channel n), then the note, then the velocity.
				string[] msgs = File.ReadAllText(rec).Replace("midiOutShortMsg ", "").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
				//note on 62 (60 in 1=D) on channel 0 and 50 on channel 1, then both off
				Assert.Equal(new[] { "00643E90", "00503291", "00003E80", "00003281" }, msgs);
			}
			finally
			{
				// Cleared in finally so later tests don't record.
				Environment.SetEnvironmentVariable("WINMM_RECORD", null);
				File.Delete(rec);
			}
		}
	}
}
