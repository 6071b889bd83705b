/*
 * Stand-in for the Windows user32, gdi32 and credui entry points that the plug-in declares with
 * [DllImport] (Common.cs, MainForm.cs, BreadcrumbControl.cs, Authentication.cs). Linux has no
 * such libraries; PELTELOR.ElreVia.Frame.dll.config maps them to this library for Mono.
 * Mono probes the plain entry-point name first (before any A/W suffix), so the CharSet.Auto
 * declarations find these plain names.
 * There are no Win32 windows, hooks or credential dialogs here, so each call does nothing and
 * answers as the plain Windows call would in that case.
 */
#include <stdint.h>

/* user32: GUI objects (GDI or USER) held by the process. Nothing is held through Win32 here. */
int32_t GetGuiResources(void *hProcess, int32_t uiFlags)
{
	return 0;
}

/* user32: keyboard hook. The hook is accepted but never called (no Win32 message loop). */
int32_t SetWindowsHookEx(int32_t idHook, void *lpfn, void *hInstance, int32_t threadId)
{
	return 1;
}

int32_t UnhookWindowsHookEx(int32_t idHook)
{
	return 1;
}

int32_t CallNextHookEx(int32_t idHook, int32_t nCode, void *wParam, void *lParam)
{
	return 0;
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
