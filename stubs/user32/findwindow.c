/* Stands in for user32.dll FindWindow: finds a top-level X window (or one level below, inside a
   window-manager frame) whose WM_NAME or _NET_WM_NAME equals windowName; className is not used. */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>

static int ignore_error(Display *display, XErrorEvent *event)
{
	return 0;
}

static int has_name(Display *display, Window window, const char *name)
{
	char *wm_name = NULL;
	unsigned char *net_name = NULL;
	Atom type;
	int format, found = 0;
	unsigned long count, after;

	if (XFetchName(display, window, &wm_name) && wm_name)
	{
		found = strcmp(wm_name, name) == 0;
		XFree(wm_name);
	}
	if (!found && XGetWindowProperty(display, window, XInternAtom(display, "_NET_WM_NAME", False), 0, 1024,
		False, XInternAtom(display, "UTF8_STRING", False), &type, &format, &count, &after, &net_name) == Success
		&& net_name)
	{
		found = format == 8 && strlen(name) == count && memcmp(net_name, name, count) == 0;
		XFree(net_name);
	}
	return found;
}

static Window find_below(Display *display, Window parent, const char *name, int depth)
{
	Window root, up, *children = NULL, result = 0;
	unsigned int count, i;

	if (!XQueryTree(display, parent, &root, &up, &children, &count))
		return 0;
	for (i = 0; i < count && !result; i++)
		if (has_name(display, children[i], name))
			result = children[i];
	for (i = 0; i < count && !result && depth > 0; i++)
		result = find_below(display, children[i], name, depth - 1);
	if (children)
		XFree(children);
	return result;
}

int FindWindow(const char *className, const char *windowName)
{
	Display *display;
	int (*previous)(Display *, XErrorEvent *);
	Window result;

	if (!windowName || !(display = XOpenDisplay(NULL)))
		return 0;
	previous = XSetErrorHandler(ignore_error);
	result = find_below(display, DefaultRootWindow(display), windowName, 1);
	XSync(display, False);
	XSetErrorHandler(previous);
	XCloseDisplay(display);
	return (int)result;
}
