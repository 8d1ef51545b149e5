// Stand-in for the native profile viewer window that ProfViewHost hosts. It makes a plain, empty
// child window under the host's parent, and keeps the callbacks and credentials it is given; the
// viewer's own drawing and commands are not rebuilt. Windows only, like the WPF host.
using System;
using System.Runtime.InteropServices;

public unsafe struct CProfViewView
{
    private IntPtr _hwnd;
    private IntPtr _deleteHistory;
    private IntPtr _authSvrCreds;
    private IntPtr _user;
    private IntPtr _password;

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
        return _hwnd;
    }

    public void DestroyWindow()
    {
        DestroyWindow(_hwnd);
        _hwnd = IntPtr.Zero;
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

    [DllImport("user32.dll", EntryPoint = "DestroyWindow")]
    private static extern bool DestroyWindow(IntPtr hwnd);
}
