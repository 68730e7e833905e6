/*
 * Turns a stream of raw key events into named shortcut events. Register is fed one key/state pair
 * at a time. It keeps a short buffer of recent pairs, and when an event equals the final release
 * of a known combination, it compares the buffer with each candidate and raises the first matching
 * descriptor's event. Other events are buffered, except auto-repeats and leading key-ups. The
 * buffer is reset on a failed match, when it is full, or when every buffered key has gone both
 * down and up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RiskManagement.DesktopUI.Hooks;

namespace RiskManagement.DesktopUI {
    /// <summary>
    /// Распознаёт комбинации клавиш.
    /// </summary>
    public class KeystrokeReader {
        /// <summary>
        /// Also serves as the cap: a non-ending event that arrives when the buffer already holds
        /// eight entries clears it.
        /// </summary>
        private const Int32 _expectedCombinationLength = 8;
        /// <summary>
        /// Ordered key/state pairs received since the last reset, compared position by position
        /// with a combination's sequence.
        /// </summary>
        private readonly List<(Int32 keyCode, GlobalKeyboardHook.KeyboardState state)> _registeredInput;
        /// <summary>
        /// Order matters: candidates are tried in list order and the first match wins. Two entries
        /// share the same ending, so both can be tried for one event.
        /// </summary>
        private readonly IReadOnlyCollection<KeystrokeDescriptor> _knownKeystrokes;

        public event Action CtrlC;
        public event Action CtrlV;
        public event Action CtrlShiftV;
        public event Action CtrlS;
        public event Action AltTab;

        /// <summary>
        /// Создет новый экземпляр класса <see cref="KeystrokeReader"/>
        /// </summary>
        public KeystrokeReader() {
            _registeredInput = new List<(int keyCode, GlobalKeyboardHook.KeyboardState state)>(_expectedCombinationLength);

            // Each Combination lists the whole sequence from the first key-down to the release.
            // Its last element equals ExpectedEnding, which is the only event that can fire the
            // action.
            _knownKeystrokes = new List<KeystrokeDescriptor> {
                new KeystrokeDescriptor {
                    ExpectedEnding = (67, GlobalKeyboardHook.KeyboardState.KeyUp),
                    Combination = new List<(Int32 keyCode, GlobalKeyboardHook.KeyboardState state)> {
                        (162, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (67, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (67, GlobalKeyboardHook.KeyboardState.KeyUp), },
                    Action = () => CtrlC?.Invoke()
                },
                new KeystrokeDescriptor {
                    ExpectedEnding = (86, GlobalKeyboardHook.KeyboardState.KeyUp),
                    Combination = new List<(Int32 keyCode, GlobalKeyboardHook.KeyboardState state)> {
                        (162, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (86, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (86, GlobalKeyboardHook.KeyboardState.KeyUp), },
                    Action = () => CtrlV?.Invoke()
                },
                
                new KeystrokeDescriptor {
                    ExpectedEnding = (86, GlobalKeyboardHook.KeyboardState.KeyUp),
                    Combination = new List<(Int32 keyCode, GlobalKeyboardHook.KeyboardState state)> {
                        (162, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (160, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (86, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (86, GlobalKeyboardHook.KeyboardState.KeyUp), },
                    Action = () => CtrlShiftV?.Invoke()
                },

                new KeystrokeDescriptor {
                    ExpectedEnding = (83, GlobalKeyboardHook.KeyboardState.KeyUp),
                    Combination = new List<(Int32 keyCode, GlobalKeyboardHook.KeyboardState state)> {
                        (162, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (83, GlobalKeyboardHook.KeyboardState.KeyDown),
                        (83, GlobalKeyboardHook.KeyboardState.KeyUp), },
                    Action = () => CtrlS?.Invoke()
                },

                new KeystrokeDescriptor {
                    ExpectedEnding = (9, GlobalKeyboardHook.KeyboardState.SysKeyUp),
                    Combination = new List<(Int32 keyCode, GlobalKeyboardHook.KeyboardState state)> {
                        (KeyCodes.Alt, GlobalKeyboardHook.KeyboardState.SysKeyDown),
                        (9, GlobalKeyboardHook.KeyboardState.SysKeyDown),
                        (9, GlobalKeyboardHook.KeyboardState.SysKeyUp), },
                    Action = () => AltTab?.Invoke()
                },
            };
        }

        /// <summary>
        /// Регистрирует Keydown/Keyup события для последующего анализа.
        /// </summary>
        public void Register(Int32 keyCode, GlobalKeyboardHook.KeyboardState state) {
            var currentInput = (keyCode, state);
            // Picks the descriptors whose ending equals this event. An empty result means the
            // event goes to the buffering path below.
            var knownCombinations = _knownKeystrokes
                                        .Where(o => o.ExpectedEnding.keyCode == currentInput.keyCode
                                                    && o.ExpectedEnding.state == currentInput.state)
                                        .ToArray();

            if (knownCombinations.Any()) {
                _registeredInput.Add(currentInput);
                // Example: for ending (86, KeyUp) the candidates have lengths 3 and 4, so the
                // minimum is 3. If only one event preceded this one, the count is 2 < 3 and the
                // buffer is dropped without an action.
                var minCombinationLength = knownCombinations.Select(o => o.Combination.Count).Min();
                
                if (_registeredInput.Count < minCombinationLength) {
                    _registeredInput.Clear();
                    return;
                }

                foreach (var item in knownCombinations) {
                    var combinationMismatch = false;

                    // Compares only the overlapping prefix. Example: for buffer
                    // [(162,Down),(86,Down),(86,Up)], the first candidate matches all three
                    // entries and CtrlV fires. For buffer
                    // [(162,Down),(160,Down),(86,Down),(86,Up)], the first candidate fails at i=1
                    // (86 vs 160) and the second matches.
                    for (Int32 i = 0; i < item.Combination.Count && i < _registeredInput.Count; i++) {
                        var expected = item.Combination.ElementAt(i);
                        var registered = _registeredInput.ElementAt(i);

                        if (expected.keyCode != registered.keyCode || expected.state != registered.state) {
                            combinationMismatch = true;
                            break;
                        }
                    }

                    if (!combinationMismatch) {
                        // модификаторы еще зажаты: повторное нажатие клавиши снова дает комбинацию
                        _registeredInput.RemoveAll(o => o.keyCode == currentInput.keyCode);
                        // Example: after a match, [(162,Down)] remains. A new (67,Down) is
                        // buffered through the path below, then (67,KeyUp) completes three entries
                        // again and CtrlC fires a second time.
                        item.Action?.Invoke();
                        return;
                    }
                }

                // No candidate matched, so the whole sequence is discarded and nothing carries
                // over to the next attempt.
                _registeredInput.Clear();
                return;
            }

            // The current event ends no known combination, so it is only buffered for later
            // comparison.
            if (_registeredInput.Count < _expectedCombinationLength) {
                var lastItem = _registeredInput.LastOrDefault();

                if ((lastItem.keyCode == currentInput.keyCode && lastItem.state == currentInput.state)
                    || (!_registeredInput.Any() && currentInput.state == GlobalKeyboardHook.KeyboardState.KeyUp)) {
                    // игнориуем автоматическое повторение нажатий когда зажата клавиша/ аннулируем нажатия,
                    // если последовательность начинается с keyUp
                    return;
                }

                _registeredInput.Add(currentInput);

                // если не известная комбинация запишется, в которой каждая клавиша меняла состояние дважды
                // очистили буффер
                if (_registeredInput.GroupBy(o => o.keyCode).All(o => o.Count() == 2)) {
                    _registeredInput.Clear();
                    return;
                }
            } else { // если буффер полон - очищаем, т.к. нет известных комбинаций клавиш
                // The current event is dropped along with the buffer rather than starting a new
                // sequence.
                _registeredInput.Clear();
            }
        }

        /// <summary>
        /// Values are set only through internal init accessors, here only in the constructor's
        /// list.
        /// </summary>
        private record KeystrokeDescriptor {
            public (Int32 keyCode, GlobalKeyboardHook.KeyboardState state) ExpectedEnding { get; internal init; }
            public IReadOnlyCollection<(Int32 keyCode, GlobalKeyboardHook.KeyboardState state)> Combination { get; internal init; }
            public Action Action { get; internal init; }
        }

        private static class KeyCodes {
            public const int Alt = 164;
        }
    }
}
