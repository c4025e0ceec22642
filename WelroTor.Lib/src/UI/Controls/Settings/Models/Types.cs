/*
 * Value type with public fields pairing a tab Type with a platform and a role; assigning it copies
 * all three.
 */
using Common.Primitives.Enums;
using System;

namespace WelroTor.Lib.UI.Controls.Settings.Models
{
    public struct Types {
        public Type Tab;
        public PlatformType Platform;
        public RoleType Expert;
    }
}
