// Stand-in for the LicProtector licence component's COM interop assembly: the declarations the
// Licensing code calls, and nothing else. There is no implementation and no key here; the real
// component is a COM server found through its CLSID, and where none is registered every licence
// check refuses. The interface ids below are this interop's own, not the type library's.
using System.Runtime.InteropServices;

namespace LicProtector
{
    public enum LPCopyProtectEXE410
    {
        lpCPWindowsID = 0
    }

    [ComImport, Guid("5D3E1C52-7A4B-4E0B-9C55-2F3A9B1E6C01"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILicProtectorEXE410
    {
        string MainModuleID { get; set; }
        string Projectname { get; }
        bool LockIsError { set; }
        bool ShowWAProgressPage { set; }
        bool ShowWAResultPage { set; }
        bool ShowWAStartPage { set; }
        bool CheckSysdateChanged { set; }
        bool UseMAPI { set; }
        bool UseLocalIEProxy { set; }
        int SecurityLevel { set; }

        LPStatusEXE410 Prepare(string licFile, string readKey);
        LPStatusEXE410 PrepareAdvanced(string licFile, string readKey);
        LPStatusEXE410 PrepareForce(string licFile, string readKey);
        LPStatusEXE410 PrepareAndCheck(string licFile, string readKey, string module, string actions, bool showDialogs, bool force, ref string result);
        LPStatusEXE410 Validate(string module, string tag, bool showDialogs);
        LPStatusEXE410 ValidateEx(string module, string tag, bool showDialogs, ref string result);
        LPStatusEXE410 ApplyActivationKey(string key);
        LPStatusEXE410 WebRegisterExt(string url, string module, string serial, string email, bool showDialogs, string user, string password, bool silent);
        LPStatusEXE410 DeactivateModule(string url, string module, string serial, bool showDialogs, string user, string password);
        LPStatusEXE410 CheckModuleSubscription(string url, string module, string serial, bool showDialogs, bool silent, string user, string password, bool force);
        LPStatusEXE410 SetRegisterLicTransfer(bool enabled, string url, string email);
        int GetVerificationOfModule(string module);
        int GetWebActivation(string module);
        string GetVal(string module, string key);
        void SetVal(string module, string key, string value);
        string GetSerial(string module);
        bool GetKeyIsSerial(string key);
        string GetKeyModule(string key);
        string GetModuleList(bool withNames, bool activeOnly);
        string GetActionsOfLastPrepareAndCheck();
        string GetInstCode(LPCopyProtectEXE410 kind);
        void SetRegisterSerialNo(string serial, bool enabled);
        void ResetLocalRunNo(int number);
        void SetRegisterLanguages(string languages);
        void SetLanguage(string language);
        void SetRegisterSettings(string s1, bool b2, bool b3, string s4, string s5, bool b6, bool b7, string s8, string s9, bool b10,
            string s11, bool b12, string s13, string s14, int i15, string s16, string s17, string s18, int i19, int i20, string s21, bool b22);
        void SetEasyGoProperty(string name, string key, string value);
        void SetCustomText(string language, int textId, string text);
        void ShowLicViewer();
        void Quit();
    }

    [ComImport, Guid("5D3E1C52-7A4B-4E0B-9C55-2F3A9B1E6C02")]
    public interface LicProtectorEXE410 : ILicProtectorEXE410
    {
    }
}
