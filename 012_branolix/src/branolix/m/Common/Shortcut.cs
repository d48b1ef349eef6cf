/*
 * Runs an action when every key of a combination is down at once in a window, tracking held keys
 * through the window's KeyDown and KeyUp events. Each KeyDown prunes keys the keyboard no longer
 * reports as down, records the new key, and fires the action once all configured keys are in the
 * pressed set, then clears that set.
 */
namespace branolix.m.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    public class Shortcut
    {
        private Window _window;

        private Action _action;

        private List<Key> _keys = new List<Key>();

        private List<Key> _pressedKeys = new List<Key>();

        public Shortcut(Window window, List<Key> keys, Action action)
        {
            this.Window = window;
            // Handlers go onto the window passed here; assigning Window later does not move them.
            this.Window.KeyDown += this.WindowKeyDown;
            this.Window.KeyUp += this.WindowKeyUp;
            this.Keys = keys;
            this.Action = action;
        }

        public Window Window
        {
            get { return _window; }
            set { _window = value; }
        }

        public List<Key> Keys
        {
            get { return _keys; }
            set { _keys = value; }
        }

        public Action Action
        {
            get { return _action; }
            set { _action = value; }
        }

        private void WindowKeyDown(object sender, KeyEventArgs e)
        {
            Key key = e.Key;

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey.
            if (e.Key == Key.System)
            {
                key = e.SystemKey;
            }

            // Drops keys whose KeyUp never arrived, so a stale key cannot help complete a
            // combination.
            _pressedKeys.RemoveAll(k => !Keyboard.IsKeyDown(k));

            if (!_pressedKeys.Contains(key))
            {
                _pressedKeys.Add(key);
            }

            int pressedKeyCounter = 0;

            foreach (Key item in _keys)
            {
                if (_pressedKeys.Contains(item))
                {
                    ++pressedKeyCounter;
                }
            }

            // The empty-list guard keeps an empty combination from firing on every key, since 0
            // would equal Count.
            if (_keys.Count > 0)
            {
                if (pressedKeyCounter == _keys.Count)
                {
                    this.Action();
                    // Clearing stops a held combination from refiring on key repeat: for Ctrl+S, a
                    // repeated S adds only S, and Ctrl must be pressed again first.
                    _pressedKeys.Clear();
                }
            }
        }

        private void WindowKeyUp(object sender, KeyEventArgs e)
        {
            Key key = e.Key;

            if (e.Key == Key.System)
            {
                key = e.SystemKey;
            }

            var result = _pressedKeys.Remove(key);
        }
    }
}
