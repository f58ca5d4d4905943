/*
 * Win32 structures for starting a process, plus token type and impersonation level enums, declared
 * for platform invoke, together with the message codes the core control accepts.
 */
using System;
using System.Runtime.InteropServices;

namespace Core.GUI
{
	#region Message Interface

	/// <summary>
	/// Sequential layout keeps the field order for marshalling; the Unicode charset marshals the
	/// strings as UTF-16 pointers, and cb must hold the struct size before the call.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct STARTUPINFO
	{
		 public uint cb;
		 public string lpReserved;
		 public string lpDesktop;
		 public string lpTitle;
		 public uint dwX;
		 public uint dwY;
		 public uint dwXSize;
		 public uint dwYSize;
		 public uint dwXCountChars;
		 public uint dwYCountChars;
		 public uint dwFillAttribute;
		 public uint dwFlags;
		 public short wShowWindow;
		 public short cbReserved2;
		 public IntPtr lpReserved2;
		 public IntPtr hStdInput;
		 public IntPtr hStdOutput;
		 public IntPtr hStdError;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct PROCESS_INFORMATION
	{
		 public IntPtr hProcess;
		 public IntPtr hThread;
		 public uint dwProcessId;
		 public uint dwThreadId;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct SECURITY_ATTRIBUTES
	{
		 public uint nLength;
		 public IntPtr lpSecurityDescriptor;
		 /// <summary>
		 /// In a struct, a C# bool marshals as a 4-byte Win32 BOOL by default, matching the native
		 /// field.
		 /// </summary>
		 public bool bInheritHandle;
	}

	internal enum SECURITY_IMPERSONATION_LEVEL
	{
		 SecurityAnonymous = 0,
		 SecurityIdentification = 1,
		 SecurityImpersonation = 2,
		 SecurityDelegation = 3
	}

	internal enum TOKEN_TYPE
	{
		 TokenPrimary = 1,
		 TokenImpersonation = 2
	}

    /// <summary>
    /// Unkown is 0, so an unset field or default(CoreControlMessages) reads as Unkown.
    /// </summary>
    public enum CoreControlMessages {
        Unkown = 0,
        Show = 1,
        Calibrate = 2,
        Terminate = 3
    }
	#endregion
}
