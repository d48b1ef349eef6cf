/*
 * Window display states. None is the first member, so it equals zero and is the enum's default.
 */
namespace branolix.m.UI {
    public enum WindowMode {
        None,
        Fullscreen,
        Maximized,
        Minimized,
        Normal
    }
}
