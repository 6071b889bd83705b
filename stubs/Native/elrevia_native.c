/*
 * Stand-in for the Windows user32, gdi32 and credui entry points that the plug-in declares with
 * [DllImport] (Common.cs, MainForm.cs, BreadcrumbControl.cs, Authentication.cs). Linux has no
 * such libraries; PELTELOR.ElreVia.Frame.dll.config maps them to this library for Mono.
 * Mono probes the plain entry-point name first (before any A/W suffix), so the CharSet.Auto
 * declarations find these plain names.
 * There are no Win32 windows or credential dialogs here, so each such call does nothing and
 * answers as the plain Windows call would in that case; the keyboard hook is kept and called.
 */
#include <stdint.h>

/* user32: GUI objects (GDI or USER) held by the process. Nothing is held through Win32 here. */
int32_t GetGuiResources(void *hProcess, int32_t uiFlags)
{
	return 0;
}

/* user32: keyboard hook (WH_KEYBOARD); the last one installed is kept. The stand-in host's message filter hands this
 * library each key message that a thread takes from its queue (CallKeyboardHook), and the hook installed for that
 * thread is called, as Windows does. */
#define WH_KEYBOARD 2
#define HC_ACTION 0

typedef int32_t (*HookProc)(int32_t nCode, void *wParam, void *lParam);
static HookProc keyboardHook;
static int32_t keyboardHookThread, keyboardHookHandle;

int32_t SetWindowsHookEx(int32_t idHook, void *lpfn, void *hInstance, int32_t threadId)
{
	if (idHook != WH_KEYBOARD)
		return 0;
	keyboardHook = (HookProc)lpfn;
	keyboardHookThread = threadId;
	return ++keyboardHookHandle;
}

int32_t UnhookWindowsHookEx(int32_t idHook)
{
	if (idHook == keyboardHookHandle)
		keyboardHook = 0;
	return 1;
}

/* There is no other hook in the chain. */
int32_t CallNextHookEx(int32_t idHook, int32_t nCode, void *wParam, void *lParam)
{
	return 0;
}

/* A key message taken from the queue of the thread: wParam is the virtual key, lParam the message's lParam (bit 31 set
 * on key-up). A nonzero answer of the hook eats the message. */
int32_t CallKeyboardHook(int32_t threadId, void *wParam, void *lParam)
{
	return keyboardHook != 0 && threadId == keyboardHookThread ? keyboardHook(HC_ACTION, wParam, lParam) : 0;
}

/* user32: no key is down. */
int16_t GetAsyncKeyState(int32_t vKey)
{
	return 0;
}

/* user32/gdi32: the screen device context; every pixel reads as white (COLORREF 0x00BBGGRR). */
void *GetDC(void *hwnd)
{
	return (void *)1;
}

void *ReleaseDC(void *hwnd, void *hdc)
{
	return (void *)1;
}

uint32_t GetPixel(void *hdc, int32_t nXPos, int32_t nYPos)
{
	return 0x00FFFFFF;
}

/* credui: there is no credential dialog, so the user "cancels" it. */
#define ERROR_CANCELLED 1223
#define ERROR_NOT_FOUND 1168

int32_t CredUIPromptForCredentials(void *pUiInfo, const char *targetName, void *reserved, int32_t authError,
	char *userName, int32_t maxUserName, char *password, int32_t maxPassword, int32_t *pfSave, int32_t flags)
{
	return ERROR_CANCELLED;
}

/* No prompt ever succeeds, so no credential waits for confirmation. */
int32_t CredUIConfirmCredentials(const char *targetName, int32_t confirm)
{
	return ERROR_NOT_FOUND;
}
