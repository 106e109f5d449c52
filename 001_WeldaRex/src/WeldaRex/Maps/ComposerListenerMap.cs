/*
 * Describes one peripheral interface as a set of pins, the values each pin may take, and the value
 * currently chosen for each pin. The typed constructor picks the pins from the interface type and,
 * for UART0, I2S and SPI, from checks on the adapter's CreateInstance result; the params
 * constructor takes the pins as given. AwakeInstance records each pin and asks the
 * QueueErrorAdapter for its candidate values. DeleteInstance drops values the adapter reports
 * through InvokeReader, and CustomizeInstance accepts only values left in that filtered list,
 * while PopInstance returns -1 for a pin with no choice.
 */
using System.Collections.Generic;
using System;

namespace WeldaRex.Maps
{
    public partial class ComposerListenerMap
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so IISm_DO is 29 as its
        /// comment states; inserting or reordering members shifts every later value.
        /// </summary>
        public enum InformationSource
        {
            GPIO,
            SDA,
            SCL,
            UART0_TX,
            UART0_RX,
            UART3_TX,
            UART3_RX,
            UART5_TX,
            UART5_RX,
            PCM_I2S_WS,
            PCM_I2S_DO,
            PCM_I2S_CK,
            PCM_I2S_MCLK,
            PCM_I2S_DI,
            DMIC0_CK,
            DMIC0_DAT,
            SPIM_CK,
            SPIM_DI,
            SPIM_DO,
            SPIM_CS1,
            SPIM_CS,
            IISm_WS,
            IISm_CK,
            IISs_WS,
            IISs_CK,
            IIS_DO,
            IIS_DI,
            UART0_CTS,
            UART0_RTS,

            IISm_DO  ,  //29
            IISm_CKo ,  // 30
            IISm_DI  ,  // 31
            IISs_DO  ,  // 32
            IISs_CKi ,  // 33
            IISs_DI  ,  // 34
            SPIm_CS  ,  // 35
            SPIm_DO  ,  // 36
            SPIm_CLK ,  // 37
            SPIm_DI  ,  // 38
            SPIm_CS1 ,  // 39
            SPIs_CS  ,  // 40
            SPIs_DO  ,  // 41
            SPIs_CLK ,  // 42
            SPIs_DI  ,  // 43
            UART3_RTS,  // 44
            UART3_CTS,  // 45
            UART4_TX ,  // 46
            UART4_RX ,  // 47  
            UART4_RTS,  // 48
            UART4_CTS,  // 49
            UART5_RTS,  // 50
            UART5_CTS,  // 51
            DMIC_CK  ,  // 52
            DMIC_DAT ,  // 53
            en,
            sw1,
            sw2,
            IIS2m_WS,
            IIS2m_DO,
            IIS2m_CKo,
            IIS2m_DI,
        }

        /// <summary>
        /// Interface type; stays ATTR.Null when the typed constructor gets a type it has no pin set
        /// for.
        /// </summary>
        ATTR m_ProcThread = ATTR.Null;
        /// <summary>
        /// Pins of this map in the order they were added; a pin passed twice appears twice.
        /// </summary>
        List<InformationSource> _IssuerAnnotation = new List<InformationSource>();
        /// <summary>
        /// Candidate values per pin, as returned by the adapter's FillReader when the pin was
        /// added.
        /// </summary>
        Dictionary<InformationSource, List<int>> _ResolverAnnotation = new Dictionary<InformationSource, List<int>>();
        /// <summary>
        /// Chosen value per pin; a pin with no entry reads as -1 through PopInstance.
        /// </summary>
        Dictionary<InformationSource, int> _VisitorAnnotation = new Dictionary<InformationSource, int>();
        LantaDex.Adapter.QueueErrorAdapter fieldAnnotation;
        public LantaDex.Adapter.QueueErrorAdapter LoginInstance()
        {
            return fieldAnnotation;
        }

        public ATTR Type
        {
            get
            {
                return m_ProcThread;
            }
        }

        public List<InformationSource> ForgotInstance()
        {
            return _IssuerAnnotation;
        }

        public void VerifyInstance(Dictionary<InformationSource, int> v)
        {
            // Only this map's own pins are applied, and other keys in v are ignored. Values go
            // through CustomizeInstance one by one, so an invalid value throws after the earlier
            // pins have already been set.
            foreach(InformationSource n in _IssuerAnnotation)
            {
                if(!v.ContainsKey(n))
                {
                    continue;
                }

                int m = v[n];

                CustomizeInstance(n, m);
            }
        }

        /// <summary>
        /// 属性赋值
        /// </summary>
        /// <param name="info"></param>
        /// <param name="lengthtoken"></param>
        public void CustomizeInstance(InformationSource info, int lengthtoken)
        {
            // A negative value clears the pin's choice instead of storing it, matching the -1 that
            // PopInstance returns for an unset pin.
            if (lengthtoken < 0)
            {
                if (_VisitorAnnotation.ContainsKey(info))
                {
                    _VisitorAnnotation.Remove(info);
                }
                return;
            }

            // The value must be in the filtered candidate list. For example, with candidates [0,
            // 1, 2] and 1 reported by the adapter, 1 throws with the pin and value in the message,
            // and the previous choice is kept.
            if (!DeleteInstance(info).Contains(lengthtoken))
                throw new Exception(Rules.AnnotationAdvisorRule.AwakeSingleton(170006) + info.ToString() + Rules.AnnotationAdvisorRule.AwakeSingleton(170050) + lengthtoken.ToString());

            _VisitorAnnotation[info] = lengthtoken;
        }

        public int PopInstance(InformationSource task)
        {
            if (_VisitorAnnotation.ContainsKey(task))
            {
                return _VisitorAnnotation[task];
            }
            return -1;
        }

        public List<int> DeleteInstance(InformationSource instance)
        {
            // A pin not in this map has no candidates, so CustomizeInstance rejects any
            // non-negative value for it.
            if (!_ResolverAnnotation.ContainsKey(instance))
                return new List<int>();

            List<int> b = _ResolverAnnotation[instance];

            // Without an adapter the stored list itself is returned, not a copy.
            if (fieldAnnotation == null)
                return b;

            // Builds a new list of candidates not reported by InvokeReader, for example [0, 1, 2]
            // minus [1] gives [0, 2]; the stored candidates are left unchanged.
            List<int> c = new List<int>();
            List<int> e = fieldAnnotation.InvokeReader();

            foreach (int x in b)
            {
                if (e.Contains(x))
                {
                    continue;
                }
                c.Add(x);
            }

            return c;
        }

        public ComposerListenerMap(ATTR ident, LantaDex.Adapter.QueueErrorAdapter visitor, params InformationSource[] ionames)
        {
            Resolver.InvocationVisitorResolver.PopFilter();

            // The adapter is assigned before any pin is added because AwakeInstance calls
            // FillReader on it.
            fieldAnnotation = visitor;
            m_ProcThread = ident;
            foreach (InformationSource n in ionames)
            {
                AwakeInstance(n);
            }
        }

        public ComposerListenerMap(ATTR i, LantaDex.Adapter.QueueErrorAdapter col)
        {
            Resolver.InvocationVisitorResolver.PopFilter();
 
            fieldAnnotation = col;
            m_ProcThread = i;
            // Each type adds a fixed pin set; UART0 adds CTS and RTS only when LogoutException
            // accepts the adapter's CreateInstance value.
            if (i == ATTR.I2C)
            {
                AwakeInstance(InformationSource.SDA);
                AwakeInstance(InformationSource.SCL);
            }
            else if (i == ATTR.UART0)
            {
                AwakeInstance(InformationSource.UART0_TX);
                AwakeInstance(InformationSource.UART0_RX);

                if(Consumers.ProcConsumer.LogoutException(fieldAnnotation.CreateInstance()))
                { 
                    AwakeInstance(InformationSource.UART0_CTS);
                    AwakeInstance(InformationSource.UART0_RTS);
                }

            }
            else if (i == ATTR.UART3)
            {
                AwakeInstance(InformationSource.UART3_TX);
                AwakeInstance(InformationSource.UART3_RX);
            }
            else if (i == ATTR.UART5)
            {
                AwakeInstance(InformationSource.UART5_TX);
                AwakeInstance(InformationSource.UART5_RX);
            }
            else if (i == ATTR.I2S)
            {
                // LogoutException is checked before InvokeException, and the first to accept the
                // CreateInstance value picks the pin set; when neither accepts, construction
                // throws with that value in the message.
                if (Consumers.ProcConsumer.LogoutException(fieldAnnotation.CreateInstance()))
                {
                    AwakeInstance(InformationSource.PCM_I2S_WS);
                    AwakeInstance(InformationSource.PCM_I2S_DO);
                    AwakeInstance(InformationSource.PCM_I2S_CK);
                    AwakeInstance(InformationSource.PCM_I2S_MCLK);
                    AwakeInstance(InformationSource.PCM_I2S_DI);
                }
                else if (Consumers.ProcConsumer.InvokeException(fieldAnnotation.CreateInstance()))
                {
                    AwakeInstance(InformationSource.IISm_WS);
                    AwakeInstance(InformationSource.IISm_CK);
                    AwakeInstance(InformationSource.IISs_WS);
                    AwakeInstance(InformationSource.IISs_CK);
                    AwakeInstance(InformationSource.IIS_DO);
                    AwakeInstance(InformationSource.IIS_DI);
                }

                else
                {
                    throw new Exception(Rules.AnnotationAdvisorRule.AwakeSingleton(170066) + fieldAnnotation.CreateInstance().ToString());
                }
            }
            else if (i == ATTR.DMIC)
            {
                AwakeInstance(InformationSource.DMIC0_CK);
                AwakeInstance(InformationSource.DMIC0_DAT);
            }
            else if (i == ATTR.SPI)
            {
                // Same two checks as I2S; the two SPI pin sets differ only by SPIM_CS1.
                if (Consumers.ProcConsumer.LogoutException(fieldAnnotation.CreateInstance()))
                {
                    AwakeInstance(InformationSource.SPIM_CK);
                    AwakeInstance(InformationSource.SPIM_DI);
                    AwakeInstance(InformationSource.SPIM_DO);
                    AwakeInstance(InformationSource.SPIM_CS);
                }
                else if (Consumers.ProcConsumer.InvokeException(fieldAnnotation.CreateInstance()))
                {
                    AwakeInstance(InformationSource.SPIM_CK);
                    AwakeInstance(InformationSource.SPIM_DI);
                    AwakeInstance(InformationSource.SPIM_DO);
                    AwakeInstance(InformationSource.SPIM_CS1);
                    AwakeInstance(InformationSource.SPIM_CS);
                }
                else
                {
                    throw new Exception(Rules.AnnotationAdvisorRule.AwakeSingleton(170066) + fieldAnnotation.CreateInstance().ToString());
                }
            }
            else
            {
                // Any other type gets no pins and reports ATTR.Null through Type.
                m_ProcThread = ATTR.Null;
            }
        }

        private void AwakeInstance(InformationSource source)
        {
            // Appends without a duplicate check, while a repeated pin's candidate entry is
            // overwritten with the newest FillReader result.
            _IssuerAnnotation.Add(source);
            _ResolverAnnotation[source] = fieldAnnotation.FillReader(source);
        }
    }
}
