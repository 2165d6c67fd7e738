/*
 * Carries one property's name with its value before and after a change, as read-only event data
 * built on EventArgs.
 */
using System;

namespace Common {
    public class PropertyChangedEx: EventArgs {
        public readonly object BeforeValue;
        public readonly object AfterValue;
        public readonly string PropertyName;

        public PropertyChangedEx(string propertyName, object before, object after) {
            PropertyName = propertyName;
            BeforeValue = before;
            AfterValue = after;
        }
    }
}
