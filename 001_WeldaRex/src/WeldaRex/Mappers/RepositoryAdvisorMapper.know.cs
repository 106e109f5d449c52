/*
 * Gives indexed access to four banks of 32-bit registers. Each read/write pair turns an index into
 * a byte address by multiplying it by 4 and adding one base from PredicateListenerMap (refRole,
 * _SystemRole, baseRole or m_StatusRole). It then calls common_write_register or
 * common_read_register. The writers default to mask 0xFFFFFFFF, and every method waits 2000 ms by
 * default.
 */
using System;
using WeldaRex.Maps;

namespace WeldaRex.Mappers
{
    public partial class RepositoryAdvisorMapper
    {
        public void CalcSingleton(uint column_reference, uint lengthresult, uint helper_amount = 0xFFFFFFFF, int indexx2 = 2000)
        {
            // Index 3 maps to refRole + 12. The uint multiplication is unchecked, so an index of
            // 0x40000000 or more wraps around.
            column_reference = PredicateListenerMap.refRole + (column_reference * 4);
            // Value first, then mask: the argument order common_write_register takes.
            common_write_register(column_reference, lengthresult, helper_amount, indexx2);
        }

        public UInt32 OrderSingleton(UInt32 lastY, int visitormin = 2000)
        {
            lastY = PredicateListenerMap.refRole + (lastY * 4);
            return common_read_register(lastY, visitormin);
        }

        public void FindSingleton(UInt32 indexOfconfig, UInt32 colX, UInt32 next_util = 0xFFFFFFFF, int caller2X = 2000)
        {
            indexOfconfig = PredicateListenerMap._SystemRole + (indexOfconfig * 4);
            common_write_register(indexOfconfig, colX, next_util, caller2X);
        }

        public UInt32 RegisterSingleton(UInt32 keyPtr, int indexOf_attr = 2000)
        {
            keyPtr = PredicateListenerMap._SystemRole + (keyPtr * 4);
            return common_read_register(keyPtr, indexOf_attr);
        }

        public void PrintSingleton(UInt32 row_value, UInt32 contsize, UInt32 column_util = 0xFFFFFFFF, int result2_max = 2000)
        {
            row_value = PredicateListenerMap.baseRole + (row_value * 4);
            common_write_register(row_value, contsize, column_util, result2_max);
        }
        public UInt32 SetupSingleton(UInt32 sizelast, int num_visitor = 2000)
        {
            sizelast = PredicateListenerMap.baseRole + (sizelast * 4);
            return common_read_register(sizelast, num_visitor);
        }

        public void AddSingleton(UInt32 end_i, UInt32 cfg_Z, UInt32 mean_third = 0xFFFFFFFF, int max_param2 = 2000)
        {
            end_i = PredicateListenerMap.m_StatusRole + (end_i * 4);
            common_write_register(end_i, cfg_Z, mean_third, max_param2);
        }

        public UInt32 FillSingleton(UInt32 next_v, int offset_counter = 2000)
        {
            next_v = PredicateListenerMap.m_StatusRole + (next_v * 4);
            return common_read_register(next_v, offset_counter);
        }
    }
}
