/*
 * Describes this mouse model to the framework as fixed values: identifiers, display name, wired
 * connection and the names of the basic lighting effects it supports. The product ID is the value
 * the mappings handler matches connected devices against.
 */
using Common.Internal;
using System.Collections.Generic;

namespace Configurator.DeathAdderElite
{
    public class DeathAdderEliteDeviceInstance : IDeviceInstance, ISupportedBasicEffectInstance
    {
        public DeathAdderEliteDeviceInstance()
        {
            // The list is built once here, and the getter returns this same list to every caller.
            SupportedBasicEffects = new List<string>() { "static", "breathing", "spectrum", "reactive", "audiometer" };
        }

        public uint   Edition_ID      => 0;
        public uint   Product_ID      => 0x005C;
        public string SKU_ID          => string.Empty;

        public uint   Vendor_ID       => Constants.IXTELIN_VID;

        public uint   Base_Product_ID => 0;
        public string Name            => "Ixtelin DeathAdder Elite";
        public uint   Type            => 1;
        public bool   IsWireless      => false;

        public List<string> SupportedBasicEffects { get; }
    }
}
