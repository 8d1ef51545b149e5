// Stand-in for the native profile viewer window that ProfViewHost hosts. It makes a plain, empty
// child window under the host's parent, and keeps the callbacks and credentials it is given. Its
// window answers WM_COMMAND with the delete-history command by calling the delete-history callback,
// and with the refresh-collection command, which reaches the repository, by calling the credentials
// callback first; the viewer's drawing, its other commands and the repository are not rebuilt.
// Windows only, like the WPF host.
using System;
using System.Runtime.InteropServices;

public unsafe struct CProfViewView
{
    private IntPtr _hwnd;
    private IntPtr _deleteHistory;
    private IntPtr _authSvrCreds;
    private IntPtr _user;
    private IntPtr _password;
    private IntPtr _procedure;
    private IntPtr _baseProcedure;

    private delegate IntPtr WindowProcedure(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

    public static CProfViewView* New()
    {
        CProfViewView* view = (CProfViewView*)Marshal.AllocHGlobal(sizeof(CProfViewView));
        *view = new CProfViewView();
        return view;
    }

    public static void Delete(CProfViewView* view)
    {
        Marshal.FreeHGlobal(view->_user);
        Marshal.FreeHGlobal(view->_password);
        Marshal.FreeHGlobal((IntPtr)view);
    }

    /// <summary>
    /// Makes the viewer's window as a child of the parent window and returns its handle.
    /// </summary>
    public IntPtr Create(IntPtr hwndParent)
    {
        const int WS_CHILD = 0x40000000, WS_VISIBLE = 0x10000000;
        _hwnd = CreateWindowEx(0, "STATIC", "", WS_CHILD | WS_VISIBLE, 0, 0, 0, 0, hwndParent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        fixed (CProfViewView* self = &this)
        {
            CProfViewView* view = self;
            WindowProcedure procedure = (hwnd, message, wParam, lParam) => view->Answer(hwnd, message, wParam, lParam);
            // The handle keeps the procedure's delegate alive until DestroyWindow frees it.
            _procedure = GCHandle.ToIntPtr(GCHandle.Alloc(procedure));
            _baseProcedure = SetWindowProcedure(_hwnd, Marshal.GetFunctionPointerForDelegate(procedure));
        }
        return _hwnd;
    }

    public void DestroyWindow()
    {
        DestroyWindow(_hwnd);
        _hwnd = IntPtr.Zero;
        GCHandle.FromIntPtr(_procedure).Free();
        _procedure = IntPtr.Zero;
    }

    /// <summary>
    /// The viewer's window procedure: the delete-history command (0x8048) calls the delete-history
    /// callback, the refresh-collection command (0x8088) calls the credentials callback before it
    /// would reach the repository; every message then goes on to the plain window.
    /// </summary>
    private IntPtr Answer(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam)
    {
        const int WM_COMMAND = 0x0111;
        int command = (int)(wParam.ToInt64() & 0xFFFF);
        if (message == WM_COMMAND && command == 0x8048 && _deleteHistory != IntPtr.Zero)
        {
            ((delegate* unmanaged[Stdcall]<void>)_deleteHistory)();
        }
        else if (message == WM_COMMAND && command == 0x8088 && _authSvrCreds != IntPtr.Zero)
        {
            ((delegate* unmanaged[Stdcall]<void>)_authSvrCreds)();
        }
        return CallWindowProc(_baseProcedure, hwnd, message, wParam, lParam);
    }

    /// <summary>
    /// Puts the procedure in place of the window's own and returns the one it replaces.
    /// </summary>
    private static IntPtr SetWindowProcedure(IntPtr hwnd, IntPtr procedure)
    {
        const int GWLP_WNDPROC = -4;
        return IntPtr.Size == 8 ? SetWindowLongPtr(hwnd, GWLP_WNDPROC, procedure) : SetWindowLong(hwnd, GWLP_WNDPROC, procedure);
    }

    /// <summary>
    /// The function the viewer calls when the user deletes the run history.
    /// </summary>
    public void SetDeleteHistoryCallback(IntPtr callback)
    {
        _deleteHistory = callback;
    }

    /// <summary>
    /// The function the viewer calls when it needs credentials for the authentication server.
    /// </summary>
    public void SetAuthSvrCredsCallback(IntPtr callback)
    {
        _authSvrCreds = callback;
    }

    public void SetAuthSvrCreds(string user, string password)
    {
        Marshal.FreeHGlobal(_user);
        Marshal.FreeHGlobal(_password);
        _user = Marshal.StringToHGlobalUni(user);
        _password = Marshal.StringToHGlobalUni(password);
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
    private static extern IntPtr SetWindowLongPtr(IntPtr hwnd, int index, IntPtr value);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    private static extern IntPtr SetWindowLong(IntPtr hwnd, int index, IntPtr value);

    [DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
    private static extern IntPtr CallWindowProc(IntPtr procedure, IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "DestroyWindow")]
    private static extern bool DestroyWindow(IntPtr hwnd);
}
