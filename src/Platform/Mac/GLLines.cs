/*
 * Routes orbit-line drawing to a native rendering plugin chosen once per platform. DrawLines gives
 * the plugin one GLLine's pinned point and color buffers, its start, colors_start and count as set
 * by PlanetTrajectory.UpdateOrbitRenderer, a model matrix and a color, keyed by camera ID and the
 * line's instance ID. DrawLinesIssue then queues the plugin's render callback for that camera
 * through GL.IssuePluginEvent, so preparation calls come before the issue call.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Platform.Mac
{
    public class GLLinesImpl : IGLLinesImpl
    {
        public struct Native
        {
            private const string ExtensionLib = "GLLineRenderer";

            /// <summary>
            /// Entry points in the native library named by ExtensionLib; model and color go to it
            /// by reference.
            /// </summary>
            [DllImport(ExtensionLib)]
            public static extern void __prepareLineRenderingData(int cameraID, int lineID, ref Matrix4x4 model, IntPtr points, IntPtr colors, int first_line, int first_color, int count, ref Color color);

            [DllImport(ExtensionLib)]
            public static extern IntPtr GetRenderEventFunc();
        }

        public void DrawLinesIssue(int cameraID)
        {
            // Gets the plugin's render-thread callback and queues it with the camera ID as the
            // event ID, so drawing runs on the render thread with the data prepared beforehand.
            GL.IssuePluginEvent(Native.GetRenderEventFunc(), cameraID);
        }

        public void DrawLines(
            int cameraID,
            int lineID,
            ref Matrix4x4 model,
            System.IntPtr points,
            System.IntPtr colors,
            int first_line,
            int first_color,
            int count,
            ref Color color
            )
        {
            Native.__prepareLineRenderingData(cameraID, lineID, ref model, points, colors, first_line, first_color, count, ref color);
        }
    }

}

namespace Platform.Android
{
    public class GLLinesImplGLES2 : IGLLinesImpl
    {
        internal static class Native
        {
            /// <summary>
            /// Android uses its own library, whose callback getter is GetLineRenderEventFunc.
            /// </summary>
            private const string ExtensionLib = "linerenderer";

            [DllImport(ExtensionLib)]
            public static extern void __prepareLineRenderingData(int cameraID, int lineID, ref Matrix4x4 model, IntPtr points, IntPtr colors, int first_line, int first_color, int count, ref Color color);

            [DllImport(ExtensionLib)]
            public static extern IntPtr GetLineRenderEventFunc();
        }

        public void DrawLines(
            int cameraID,
            int lineID,
            ref Matrix4x4 model,
            System.IntPtr points,
            System.IntPtr colors,
            int first_line,
            int first_color,
            int count,
            ref Color color
            )
        {
            Native.__prepareLineRenderingData(cameraID, lineID, ref model, points, colors, first_line, first_color, count, ref color);
        }

        public void DrawLinesIssue(int cameraID)
        {
            GL.IssuePluginEvent(Native.GetLineRenderEventFunc(), cameraID);
        }
    }
}
namespace Platform
{
    /// <summary>
    /// Every method is empty, so drawing through it has no effect.
    /// </summary>
    public class GLLinesImplNULL  : IGLLinesImpl
    {
        public void DrawLinesIssue(int cameraID)
        {
        }

        public void DrawLines(
            int cameraID,
            int lineID,
            ref Matrix4x4 model,
            System.IntPtr points,
            System.IntPtr colors,
            int first_line,
            int first_color,
            int count,
            ref Color color
            )
        {
        }
    }

    public static class GLLines
    {
        private static IGLLinesImpl _impl;

        /// <summary>
        /// Chosen once, on first use of GLLines; IPhonePlayer assigns nothing, leaving _impl null.
        /// </summary>
        static GLLines()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    _impl = new Mac.GLLinesImpl();
                    break;
                case RuntimePlatform.IPhonePlayer:
                    break;
                case RuntimePlatform.Android:
                    // Android without vertex program support falls back to the empty
                    // implementation.
                    if (FeaturesAvailability.SupportVertexProgram)
                    {
                        _impl = new Android.GLLinesImplGLES2();
                    }
                    else
                    {
                        _impl = new GLLinesImplNULL();
                    }
                    break;
                default:
                    _impl = new GLLinesImplNULL();
                    break;
            }
        }

        public static void DrawLinesIssue(int cameraID)
        {
            _impl.DrawLinesIssue(cameraID);
        }

        public static void DrawLines(int cameraID, ref Matrix4x4 model, GLLine line)
        {
            // AddrOfPinnedObject needs handles allocated as pinned, and the addresses stay valid
            // only while those handles keep the arrays pinned; start and count are narrowed to
            // int.
            _impl.DrawLines(cameraID, line.GetInstanceID(), ref model,
                line.LineHandle.AddrOfPinnedObject(),
                line.ColorsHandle.AddrOfPinnedObject(),
                (int)line.start, line.colors_start, (int)line.count,
                ref line.color);
        }
    }
}
