/*
 * Reusable window that shows a map's shop text, image and web link. The constructor docks the text
 * at the top, the link at the bottom and the picture in between. Run fills these from the Map it
 * is given, then shows and activates the window. Closing only hides the window, so a later Run can
 * show the same instance again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using n_Map;

namespace n_ShopForm
{
    //商店信息窗口: 显示地图配置中的 shop-text, shop-image 和 shop-web
    public class ShopForm : Form
    {
        Label labelText;
        PictureBox pictureBoxImage;
        LinkLabel linkLabelWeb;

        public ShopForm()
        {
            this.Text = "商店";
            this.Width = 500;
            this.Height = 460;
            this.StartPosition = FormStartPosition.CenterScreen;

            labelText = new Label();
            labelText.Dock = DockStyle.Top;
            labelText.Height = 60;
            labelText.Font = new Font("微软雅黑", 11);
            labelText.Padding = new Padding(10);

            pictureBoxImage = new PictureBox();
            pictureBoxImage.Dock = DockStyle.Fill;
            pictureBoxImage.SizeMode = PictureBoxSizeMode.Zoom;

            linkLabelWeb = new LinkLabel();
            linkLabelWeb.Dock = DockStyle.Bottom;
            linkLabelWeb.Height = 30;
            linkLabelWeb.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkLabelWebLinkClicked);

            // The Fill picture is added first, so it is laid out after the Top and Bottom controls
            // and takes only the space they leave.
            this.Controls.Add(pictureBoxImage);
            this.Controls.Add(labelText);
            this.Controls.Add(linkLabelWeb);

            this.FormClosing += new FormClosingEventHandler(ShopFormFormClosing);
        }

        public void Run(Map m)
        {
            this.Text = m.Name;
            labelText.Text = m.myShopMes.shop_text;
            linkLabelWeb.Text = m.myShopMes.shop_web;

            //图片文件在地图的文件夹中
            if (m.myShopMes.shop_image != null)
            {
                // The image name is appended directly to MPath, so MPath must already end with a
                // path separator. A new Bitmap is loaded on every Run.
                pictureBoxImage.Image = new Bitmap(m.MPath + m.myShopMes.shop_image);
            }
            else
            {
                pictureBoxImage.Image = null;
            }
            this.Visible = true;
            this.Activate();
        }

        void LinkLabelWebLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Hands the link text to the shell, which opens a URL in the default browser.
            System.Diagnostics.Process.Start(linkLabelWeb.Text);
        }

        void ShopFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancelling the close keeps the form alive so Program.ShopBox can be shown again.
            e.Cancel = true;
            this.Visible = false;
        }
    }
}
