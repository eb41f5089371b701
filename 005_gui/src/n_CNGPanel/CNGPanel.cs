/*
 * Draws a score summary for the nodes held in n_NGList.NGList: each paint sums the integer
 * properties of the nodes whose index is below CIndex, then shows four category scores, a total
 * and a date. OnPaint first calls NGList.ClearHist and then adds each node's integer property
 * values into NGList.HList. The results therefore depend only on the current node list and CIndex
 * at paint time, not on earlier paints. The mouse handlers only record button state and request
 * repaints, so each mouse event reruns the whole aggregation.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace n_CNGPanel
{
	public class CNGPanel : Panel
    {
		/// <summary>
		/// Cutoff for the aggregation: nodes with index below this value are counted, so 2.5 counts
		/// nodes 0, 1 and 2; its integer part also picks the node whose date is shown.
		/// </summary>
		public float CIndex;

		//
		// 平常使用的字体
		//
		public static Font font = null;
		/// <summary>
		/// These fonts are static and shared by every panel; each constructor call replaces font13
		/// and font with new instances, and the painting code draws with those two.
		/// </summary>
		public static Font font0 = null;
		public static Font font13 = null;
		//
		// 当前各个按键的状态
		//
        bool LeftPress;
		bool RightPress;

        /// <summary>
        /// One pen is kept and recoloured rather than created on every paint; only OnPaint_Old
        /// draws lines with it.
        /// </summary>
        private Pen p;
		

		//
		// 构造函数
		//
		public CNGPanel()
        {
            this.BorderStyle = BorderStyle.None;
            this.BackColor = Color.Black;
            // The control paints everything itself into a double buffer, and ResizeRedraw is
            // needed because every shape position is computed from Width and Height.
            this.SetStyle(ControlStyles.UserPaint
								| ControlStyles.ResizeRedraw
								| ControlStyles.SupportsTransparentBackColor
								| ControlStyles.AllPaintingInWmPaint
								| ControlStyles.OptimizedDoubleBuffer, true);
			this.Dock = DockStyle.Fill;
			this.ImeMode = ImeMode.NoControl;
			this.MouseMove += new MouseEventHandler(UserMouseMove);
			this.MouseUp += new MouseEventHandler(UserMouseUp);
			this.MouseDown += new MouseEventHandler(UserMouseDown);
			this.MouseWheel += new MouseEventHandler(MyMouseWheel);

			//
			// 初始化字体
			// 
			font13 = new Font("微软雅黑", 13);
			font = new Font ("微软雅黑", 40);
            p = new Pen(Color.Black);
        }

		//
		// 画面板的事件函数
		//
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;    //高质量
            g.Clear(Color.WhiteSmoke);
            if (n_NGList.NGList.node == null) {
                g.DrawString("无数据", font, Brushes.Red, 100, 100);
                return;
            }
            // HList holds running totals, so it must be zeroed before accumulating, or repeated
            // paints would keep adding the same values.
            n_NGList.NGList.ClearHist();
            int[] sct = new int[4];
            int labc=0;
            String dt = "";
            for (int i = 0; i < n_NGList.NGList.NLength; i++){
                if (i < CIndex)    {
                    int jj=0;
                    // The counters are reset for every included node, so after the loop they
                    // describe only the last included node, while HList carries the totals over
                    // all included nodes.
                    labc=0;
                    sct[0] = 0;
                    sct[1] = 0;
                    sct[2] = 0;
                    sct[3] = 0;
                    System.Type type = n_NGList.NGList.node[i].GetType();
                    // Properties are scanned by reflection, and only boxed Int32 values count; jj
                    // numbers them in the order they are visited and also indexes HList.
                    foreach(PropertyInfo pi in type.GetProperties()){
                        string label = pi.Name;
                        object value = pi.GetValue(n_NGList.NGList.node[i], null);

                        if (value is Int32){
                            p.Color = Color.CornflowerBlue;
                            int j = (int)value;
                            n_NGList.NGList.HList[jj] += j;
                            labc += n_NGList.NGList.HList[jj];
                            // Maps property number jj to one of four groups in proportion to
                            // VLength; with VLength 8, jj 0–1 go to group 0, 2–3 to group 1, 4–5
                            // to group 2 and 6–7 to group 3.
                            sct[jj * 4 / n_NGList.NGList.VLength] += n_NGList.NGList.HList[jj];
                            dt = n_NGList.NGList.node[i].DT.ToString();
                            jj++;
                        }
                    }
                }
            }
            // Integer division happens before the conversion to float; with a 600×400 panel,
            // z1=300, z2=200, r=100, rad=50, w=400, xx=100, yy1=100 and yy2=250.
            float z1 = this.Width / 2;
            float z2 = this.Height / 2;
            float r = this.Width / 6;

            float rad = r / 2;
            float w = r * 4;
            float xx = z1 - w/ 2;
            float yy1 = z2 - r;
            float yy2 = z2 + rad;

            // Two bars of height rad sit above and below the centre, and the circle of radius r
            // drawn next covers the gap between them.
            g.FillRectangle(Brushes.CornflowerBlue, xx, yy1, w, rad);
            g.FillRectangle(Brushes.CornflowerBlue, xx, yy2, w, rad);
            g.FillEllipse(Brushes.CornflowerBlue, z1 - r, z2-r, r * 2, r * 2);
            g.DrawEllipse(Pens.Blue, z1 - r, z2 - r, r * 2, r * 2);
            // Labels sit 10 px inside the left edge or at w/5 right of centre, and 20 px below
            // each bar's top; in the 600×400 example that is x 110 or 380, y 120 or 270.
            g.DrawString("算法设计得分"+sct[0].ToString(), font13, Brushes.Black, z1-w/2+10, z2 - r+20);
            g.DrawString("结构设计得分"+sct[1].ToString(), font13, Brushes.Black, z1 + w/5, z2 - r+20);
            g.DrawString("电路设计得分"+sct[2].ToString(), font13, Brushes.Black, z1 - w/2+10, z2 + r-rad+20);
            g.DrawString("元件应用得分"+sct[3].ToString(), font13, Brushes.Black, z1 + w/5, z2 + r-rad+20);

            g.DrawString("总分"+labc.ToString(), font, Brushes.Black, z1-100, z2-35);

            // Clamps the date index to the last node, so with CIndex 7.9 and five nodes the date
            // of node 4 is shown.
            int aa=(int)CIndex;
            if(aa>n_NGList.NGList.NLength-1){aa=n_NGList.NGList.NLength-1;}
            g.DrawString("日期: "+n_NGList.NGList.node[(int)aa].DT.ToString().Replace(' ',' '), font13, Brushes.SlateGray, 20, 20);
        }
        /// <summary>
        /// Earlier radial layout: each integer property becomes a spoke whose length grows by 10 px
        /// per unit of its running total.
        /// </summary>
        protected void OnPaint_Old(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;    //高质量
            g.Clear(Color.WhiteSmoke);
            if (n_NGList.NGList.node == null) {
                g.DrawString("无数据", font, Brushes.Red, 100, 100);
                return;
            }
            n_NGList.NGList.ClearHist();
            float x = this.Width / 2;
            float y = this.Height / 2;
            float r = this.Width / 6;
            g.FillEllipse(Brushes.CornflowerBlue, x - r, y - r, r * 2, r * 2);
            g.DrawEllipse(Pens.Blue, x - r, y - r, r * 2, r * 2);
            int TT = 0;
            String dt = "";
            for (int i = 0; i < n_NGList.NGList.NLength; i++)
            {
                if (i < CIndex)
                {
                    int jj=0;
                    TT = 0;
                    System.Type type = n_NGList.NGList.node[i].GetType();
                    foreach(PropertyInfo pi in type.GetProperties()){
                        string label = pi.Name;
                        object value = pi.GetValue(n_NGList.NGList.node[i], null);
                        if (value is Int32){
                            p.Color = Color.CornflowerBlue;
                            int j = (int)value;
                            n_NGList.NGList.HList[jj] += j;
                            TT += n_NGList.NGList.HList[jj];
                            dt = n_NGList.NGList.node[i].DT.ToString();
                            // Spoke jj sits at angle jj·2π/VLength, so with VLength 4 the spokes
                            // point down, right, up and left in screen coordinates.
                            float x2 = (float)((r + 10) * Math.Sin(jj * Math.PI * 2 / n_NGList.NGList.VLength));
                            float y2 = (float)((r + 10) * Math.Cos(jj * Math.PI * 2 / n_NGList.NGList.VLength));
                            float x1 = (float)((r + 10 + n_NGList.NGList.HList[jj] * 10) * Math.Sin(jj * Math.PI * 2 / n_NGList.NGList.VLength));
                            float y1 = (float)((r + 10 + n_NGList.NGList.HList[jj] * 10) * Math.Cos(jj * Math.PI * 2 / n_NGList.NGList.VLength));
                            g.DrawLine(p, (x + x2), (y + y2), (x + x1), (y + y1));
                            g.FillEllipse(Brushes.CornflowerBlue, (float)(x + x1 - 3), (float)(y + y1 - 3), 7, 7);
                            jj++;
                        }
                    }
                }
                else
                {
                    // The first node at or beyond CIndex only supplies the date, and the loop
                    // stops there.
                    g.DrawString("日期: "+n_NGList.NGList.node[i].DT.ToString().Replace(' ',' '), font, Brushes.SlateGray, 20, 20);
                    break;
                }
            }
            g.DrawString(TT.ToString (), font, Brushes.Black, x - 40, y - 40);
        }
        //
		// 鼠标滚轮的事件函数
		//
		private void MyMouseWheel(Object sender, MouseEventArgs e)
		{
			if (e.Delta > 0)
			{

			}
			else
			{
			}
			base.Invalidate();
		}

		//
		// 鼠标按下的事件函数
		//
		private void UserMouseDown(Object sender, MouseEventArgs e)
		{
			// Only the button that changed is recorded; the other flag keeps its value until its
			// own release.
			if (e.Button == MouseButtons.Left){
                LeftPress = true;
			}

			if (e.Button == MouseButtons.Right){
				RightPress = true;
			}
			base.Invalidate();
			// Taking focus on a click lets the panel receive the mouse wheel events handled by
			// MyMouseWheel.
			base.Focus();
		}

		//
		// 鼠标抬起的事件函数
		//
		private void UserMouseUp(Object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left){
                LeftPress = false;
			}
			if (e.Button == MouseButtons.Right){
				RightPress = false;
			}
			base.Invalidate();
		}
		//
		// 鼠标移动的事件函数
		// 
		private void UserMouseMove(Object sender, MouseEventArgs e)
		{
			if (this.LeftPress){
			}
			if (this.RightPress){
			}
			// Every move triggers a full repaint, which reruns the node aggregation.
			base.Invalidate();
			return;
		}
	}
}
