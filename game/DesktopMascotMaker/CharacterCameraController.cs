using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DesktopMascotMaker
{
    /// <summary>A window size, read as floats (x, y) and as whole pixels (Width, Height).</summary>
    [Serializable]
    public struct MascotSize
    {
        public float x;
        public float y;
        public MascotSize(float x, float y) { this.x = x; this.y = y; }
        public int Width { get { return (int)x; } }
        public int Height { get { return (int)y; } }
    }

    /// <summary>
    /// One borderless desktop window for what one camera shows. The renderer is not rebuilt, so the window
    /// is blank. The window is made when first shown (an enabled component shows it), so code without a
    /// display still loads; its mouse events are raised here, and a left drag moves it when DragMove is on.
    /// </summary>
    public class CharacterCameraController : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] MascotSize mascotFormSize = new MascotSize(200, 200);
        [UnityEngine.SerializeField] Point location;
        [UnityEngine.SerializeField] bool topMost;
        Form form;
        Point dragStart;
        bool hasBorderLimit;
        int limitWidth, limitHeight, limitSetting;

        public UnityEngine.GameObject[] renderObjects;
        public int offsetX;
        public int offsetY;
        public bool DragMove = true;

        public event MouseEventHandler OnLeftMouseDown;
        public event MouseEventHandler OnLeftMouseUp;
        public event MouseEventHandler OnRightMouseDown;
        public event MouseEventHandler OnRightMouseUp;
        public event MouseEventHandler OnMiddleMouseDown;
        public event MouseEventHandler OnMiddleMouseUp;
        public event MouseEventHandler OnMouseClick;

        public bool isLeftMouseDown { get; private set; }

        public MascotSize MascotFormSize
        {
            get { return mascotFormSize; }
            set
            {
                mascotFormSize = value;
                if (form != null)
                    form.ClientSize = new Size(value.Width, value.Height);
            }
        }

        public Point Location
        {
            get { return location; }
            set
            {
                location = value;
                if (form != null)
                    form.Location = value;
            }
        }

        /// <summary>The window stays above the other windows.</summary>
        public bool TopMost
        {
            get { return topMost; }
            set
            {
                topMost = value;
                if (form != null)
                    form.TopMost = value;
            }
        }

        public int Left { get { return location.X; } set { Location = new Point(value, location.Y); } }
        public int Top { get { return location.Y; } set { Location = new Point(location.X, value); } }

        public int WorkingAreaWidth { get { return Screen.PrimaryScreen.WorkingArea.Width; } }
        public int WorkingAreaHeight { get { return Screen.PrimaryScreen.WorkingArea.Height; } }
        /// <summary>The width of all screens together; setting 2 puts the main screen's origin in its middle.</summary>
        public int ScreenWidth { get { return SystemInformation.VirtualScreen.Width; } }
        public int ScreenHeight { get { return Screen.PrimaryScreen.Bounds.Height; } }

        /// <summary>The cursor is over the shown window.</summary>
        public bool IsMouseHover { get { return IsRender() && form.Bounds.Contains(Control.MousePosition); } }

        /// <summary>The cursor is over the object shown; with no renderer, over the window while an object shows.</summary>
        public bool IsInCurrObject()
        {
            return IsMouseHover && renderObjects != null && renderObjects.Any(o => o != null && o.activeInHierarchy);
        }

        public bool IsRender() { return form != null && form.Visible; }

        public void Show()
        {
            if (form == null)
                CreateForm();
            form.Show();
        }

        public void Hide()
        {
            if (form != null)
                form.Hide();
        }

        /// <summary>
        /// Keeps a dragged window within the screens: offsetWidth/offsetHeight pixels may pass each edge;
        /// the setting is 0 for the primary screen, 1 for a main screen on the left, 2 on the right.
        /// </summary>
        public void SetBorderLimit(int offsetWidth = 0, int offsetHeight = 0, int extendedScreenSetting = 0)
        {
            hasBorderLimit = true;
            limitWidth = offsetWidth;
            limitHeight = offsetHeight;
            limitSetting = extendedScreenSetting;
        }

        Point WithinBorder(Point p)
        {
            if (!hasBorderLimit)
                return p;
            int left = limitSetting == 2 ? -ScreenWidth / 2 - limitWidth : -limitWidth;
            int right = (limitSetting == 1 ? ScreenWidth : limitSetting == 2 ? ScreenWidth / 2 : WorkingAreaWidth) - MascotFormSize.Width + limitWidth;
            int bottom = WorkingAreaHeight - MascotFormSize.Height + limitHeight;
            return new Point(Math.Min(Math.Max(p.X, left), right), Math.Min(Math.Max(p.Y, -limitHeight), bottom));
        }

        void CreateForm()
        {
            form = new Form
            {
                Text = name,
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                ShowInTaskbar = false,
                ClientSize = new Size(MascotFormSize.Width, MascotFormSize.Height),
                Location = location,
                TopMost = topMost
            };
            form.MouseDown += FormMouseDown;
            form.MouseMove += FormMouseMove;
            form.MouseUp += FormMouseUp;
            form.MouseClick += (sender, e) => OnMouseClick?.Invoke(sender, e);
        }

        void FormMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isLeftMouseDown = true;
                dragStart = e.Location;
                OnLeftMouseDown?.Invoke(sender, e);
            }
            else if (e.Button == MouseButtons.Right)
                OnRightMouseDown?.Invoke(sender, e);
            else if (e.Button == MouseButtons.Middle)
                OnMiddleMouseDown?.Invoke(sender, e);
        }

        // The point pressed stays under the cursor while the window moves.
        void FormMouseMove(object sender, MouseEventArgs e)
        {
            if (isLeftMouseDown && DragMove)
                Location = WithinBorder(new Point(location.X + e.X - dragStart.X, location.Y + e.Y - dragStart.Y));
        }

        void FormMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                isLeftMouseDown = false;
                OnLeftMouseUp?.Invoke(sender, e);
            }
            else if (e.Button == MouseButtons.Right)
                OnRightMouseUp?.Invoke(sender, e);
            else if (e.Button == MouseButtons.Middle)
                OnMiddleMouseUp?.Invoke(sender, e);
        }

        void OnEnable() { Show(); }
        void OnDisable() { Hide(); }

        void OnDestroy()
        {
            if (form != null)
                form.Dispose();
            form = null;
        }
    }
}
