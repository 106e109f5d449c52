using System;
using System.Collections.Generic;
using LantaDex.Adapter;
using WeldaRex;
using WeldaRex.Common;
using WeldaRex.Specifications;

namespace LantaDex.Visitors
{
    public class PolicyIssuerVisitor
    {
        ContextMessage _PrinterCreator;
        public PolicyIssuerVisitor(ServiceWrapperSpec config, int mean_cfg, int numres)
        {
            WeldaRex.Common.ReaderProduct.FlushInitializer();

            _PrinterCreator = ContextMessage.PostConnection();

            int next_int_off = mean_cfg;
            //layout 分页
            int block_offset = next_int_off % 4096;
            // Round up to the next 4096-byte page; e.g. 5000 becomes 8192, while 8192 stays
            // unchanged.
            if (block_offset != 0)
            {
                block_offset = 4096 - block_offset;
                next_int_off += block_offset;
            }

            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(158930) + mean_cfg.ToString());
            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(158958) + next_int_off.ToString());


            List<ServiceWrapperSpec.WriterItemWriter> task_item_filter_one = new List<ServiceWrapperSpec.WriterItemWriter>();

            //numres的对齐，ARM-4字节对齐
            if (numres % 4 != 0)
            {
                // Round up to a multiple of 4; e.g. 10 becomes 12.
                numres += 4 - (numres % 4);
            }
            // uint.MaxValue in either field marks the parameter region as unset, so its length is
            // not counted.
            bool extraQBoost = config.m_ParameterWorker._BroadcasterIndexer != uint.MaxValue && config.m_ParameterWorker.m_ParamIndexer != uint.MaxValue;
            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(158986) + numres.ToString());

            // Space left is the indexer length minus the aligned offset; it can go negative.
            int extraDelayIntervalD = (int)config.m_IndexerWorker.m_ParamIndexer - next_int_off;
            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(159020) + extraDelayIntervalD.ToString());
            if (extraQBoost)
            {
                extraDelayIntervalD += (int)config.m_ParameterWorker.m_ParamIndexer;
            }
            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(159066) + extraDelayIntervalD.ToString());

            // Fails when the aligned resource length exceeds the available space; nothing in
            // config is changed before this check.
            if (numres > extraDelayIntervalD)
            {
                int extraDecreaseTimeSpan = (int)config.m_IndexerWorker.m_ParamIndexer - numres;
                if (extraQBoost) block_offset += (int)config.m_ParameterWorker.m_ParamIndexer;
                throw new Exception(WeldaRex.Common.CallbackProduct.ConnectDatabase(159112) + extraDecreaseTimeSpan.ToString() + WeldaRex.Common.CallbackProduct.ConnectDatabase(159186));
            }

            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(159202) + config.m_IndexerWorker?.ToString());
            // The parameter region starts at the aligned offset and the indexer length takes the
            // computed space.
            config.m_ParameterWorker.m_ParamIndexer = (uint)next_int_off;
            config.m_IndexerWorker.m_ParamIndexer = (uint)extraDelayIntervalD;
            // Must follow the length update, since it reads the new indexer length.
            config.m_ParameterWorker._BroadcasterIndexer = config.m_IndexerWorker._BroadcasterIndexer + config.m_IndexerWorker.m_ParamIndexer;
            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(159252) + config.m_IndexerWorker?.ToString());

            _PrinterCreator.log(WeldaRex.Common.CallbackProduct.ConnectDatabase(159300) + config.m_ParameterWorker?.ToString());

        }
    }
}
