/*
 * Throws a parameterless InvalidOperationException; LocalizationLanguages.GetValue calls it for
 * unsupported languages.
 */
using System;

namespace System
{
    internal sealed class ThrowHelper
    {
        internal static void ThrowInvalidOperationException()
        {
            throw new InvalidOperationException();
        }
    }
}
