/*
 * Converts one byte code into a CompositionEventState value through a chain of equality tests.
 * Codes 0 through 15 map one-to-one, in order, from MCU_CODE to OTA_Tmp. Code 31 maps to ROM, and
 * every other byte value yields UNKNOW.
 */
using System;
using WeldaRex.Consumers;

namespace LantaDex.Serialization {
    public class ValuePageDeSerializer {

        /// <summary>
        /// Static and stateless, so it can be called from anywhere; e.g. infoX 12 passes the first
        /// twelve tests and returns AP_Code.
        /// </summary>
        static public AdvisorVisitor.CompositionEventState RegisterResolver(Byte infoX) {
            if (infoX == 0) return AdvisorVisitor.CompositionEventState.MCU_CODE;
            else if (infoX == 1) return AdvisorVisitor.CompositionEventState.DSP_CODE;
            else if (infoX == 2) return AdvisorVisitor.CompositionEventState.AUDIO_DATA;

            else if (infoX == 3) return AdvisorVisitor.CompositionEventState.DHA_CODE;
            else if (infoX == 4) return AdvisorVisitor.CompositionEventState.MP_DATA;
            else if (infoX == 5) return AdvisorVisitor.CompositionEventState.CUST_DEFAULT;
            else if (infoX == 6) return AdvisorVisitor.CompositionEventState.DSP_PARAM;
            else if (infoX == 7) return AdvisorVisitor.CompositionEventState.DSP1_DYNAMIC_CODE;
            else if (infoX == 8) return AdvisorVisitor.CompositionEventState.ANC_Parameter;
            else if (infoX == 9) return AdvisorVisitor.CompositionEventState.Customer1;
            else if (infoX == 10) return AdvisorVisitor.CompositionEventState.HA_Parameter;
            else if (infoX == 11) return AdvisorVisitor.CompositionEventState.Customer3;
            else if (infoX == 12) return AdvisorVisitor.CompositionEventState.AP_Code;
            else if (infoX == 13) return AdvisorVisitor.CompositionEventState.AP_Parameter;
            else if (infoX == 14) return AdvisorVisitor.CompositionEventState.NVDS;
            else if (infoX == 15) return AdvisorVisitor.CompositionEventState.OTA_Tmp;
            else if (infoX == 31) return AdvisorVisitor.CompositionEventState.ROM;
            else {
                // Reached for 16 through 30 and 32 through 255, so an unlisted code gives UNKNOW
                // instead of an exception.
                return AdvisorVisitor.CompositionEventState.UNKNOW;
            }
        }

    }
}
