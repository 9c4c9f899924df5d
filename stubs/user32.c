/*
 * Stand-in for user32.dll, for ListViewEx's SendMessage and ValidateRect under Mono (mapped with a
 * dllmap in the program's config). Mono's ListView does not reorder columns, so the column order
 * asked for by LVM_GETCOLUMNORDERARRAY is always 0..count-1.
 */
#include <stdint.h>

#define LVM_GETCOLUMNORDERARRAY 0x103B

intptr_t SendMessage(void *hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
	if (msg == LVM_GETCOLUMNORDERARRAY && lParam != 0)
	{
		int32_t *order = (int32_t *)lParam;
		for (intptr_t i = 0; i < wParam; i++)
			order[i] = (int32_t)i;
		return 1;
	}
	return 0;
}

int ValidateRect(void *hWnd, void *rect)
{
	return 1;
}
