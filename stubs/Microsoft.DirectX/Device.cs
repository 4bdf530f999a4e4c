// Stand-in for Managed DirectX's Direct3D device: it keeps the transforms, render states and
// viewport that are set, and draws nothing. Only the members the browser calls.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware = 1 }
    [Flags] public enum CreateFlags { SoftwareVertexProcessing = 0x20 }
    public enum SwapEffect { Discard = 1 }
    public enum DepthFormat { D16 = 80 }
    public enum MultiSampleType { NonMaskable = 1 }
    public enum Cull { None = 1 }
    [Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
    [Flags] public enum Usage { None = 0 }
    public enum Pool { Default = 0, Managed = 1 }
    [Flags] public enum VertexFormats { Position = 0x2, Diffuse = 0x40, Texture1 = 0x100 }
    public enum PrimitiveType { TriangleList = 4, TriangleStrip = 5 }
    [Flags] public enum LockFlags { None = 0 }
    public enum Format { X8R8G8B8 = 22 }
    public enum ResultCode { Success = 0, DeviceNotReset = unchecked((int)0x88760869), NotAvailable = unchecked((int)0x8876086A) }

    /// <summary>
    /// Thrown by Present while the display is unavailable; the stand-in device is never lost.
    /// </summary>
    public class DeviceLostException : Exception { }

    public struct DisplayMode
    {
        public Format Format;
    }

    public class AdapterInformation
    {
        public DisplayMode CurrentDisplayMode { get { return new DisplayMode { Format = Format.X8R8G8B8 }; } }
    }

    public class AdapterListCollection
    {
        public AdapterInformation this[int adapter] { get { return new AdapterInformation(); } }
    }

    public sealed class Manager
    {
        public static AdapterListCollection Adapters { get { return new AdapterListCollection(); } }

        /// <summary>
        /// The stand-in device draws nothing, so it offers no multisampling.
        /// </summary>
        public static bool CheckDeviceMultiSampleType(int adapter, DeviceType deviceType, Format surfaceFormat, bool windowed, MultiSampleType multiSampleType, out int result, out int qualityLevels)
        {
            result = (int)ResultCode.NotAvailable;
            qualityLevels = 0;
            return false;
        }
    }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
        public MultiSampleType MultiSample;
        public int MultiSampleQuality;
    }

    public struct Viewport
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public float MinZ;
        public float MaxZ;
    }

    public class Transforms
    {
        public Matrix View = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;
        public Matrix World = Matrix.Identity;
    }

    public class RenderStates
    {
        public Cull CullMode;
        public bool Lighting;
        public bool ZBufferEnable;
    }

    public class Device
    {
        private readonly Control _renderWindow;

        public event EventHandler DeviceCreated;
        public event EventHandler DeviceReset;
        public event EventHandler DeviceLost;

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
        {
            _renderWindow = renderWindow;
            Transform = new Transforms();
            RenderState = new RenderStates();
        }

        /// <summary>
        /// Nothing disposes this stand-in.
        /// </summary>
        public bool Disposed { get { return false; } }
        public Transforms Transform { get; private set; }
        public RenderStates RenderState { get; private set; }
        public VertexFormats VertexFormat { get; set; }

        /// <summary>
        /// The real device resets itself to the window's size, so the viewport is the window's
        /// current client area.
        /// </summary>
        public Viewport Viewport
        {
            get
            {
                Size clientSize = _renderWindow.ClientSize;
                return new Viewport { Width = clientSize.Width, Height = clientSize.Height, MinZ = 0, MaxZ = 1 };
            }
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }
        public void BeginScene() { }
        public void EndScene() { }
        public void Present() { }
        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }
        public void SetTexture(int stage, BaseTexture texture) { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }

        /// <summary>
        /// The stand-in device is never lost, so it is always operational.
        /// </summary>
        public bool CheckCooperativeLevel(out int result)
        {
            result = (int)ResultCode.Success;
            return true;
        }

        /// <summary>
        /// Raises DeviceLost, then DeviceReset, so that their handlers release and restore state.
        /// </summary>
        public void Reset(params PresentParameters[] presentationParameters)
        {
            if (DeviceLost != null) DeviceLost(this, EventArgs.Empty);
            if (DeviceReset != null) DeviceReset(this, EventArgs.Empty);
        }
    }
}
