/*
 * Represents one entry of MerchantCustomer's list: a uint and two floats filled by EnableSystem, a
 * uint _SchemaCustomer, and a ServerListenerMap and ProductFieldWatcher held privately.
 * DefineSystem keeps the watcher's m_SpecificationError equal to the ServerListenerMap, and
 * ConcatSystem fills the watcher from another watcher plus this entry's three values. The static
 * dicCustomer table maps between an index and a string in both directions through SelectSystem and
 * StopSystem. InitSystem produces the copy that MerchantCustomer.ReadSystem uses.
 */
using System;
using LantaDex.Objects;
using WeldaRex.Rules;
using WeldaRex.Resolver;
using WeldaRex.Watchers;
using static LantaDex.Objects.SetterCustomerObject;

namespace WeldaRex.Maps
{
    public class PolicyListenerMap
    {
        public uint m_ValueCustomer;

        public float m_ProducerCustomer;

        public float m_IdentifierCustomer;

        /// <summary>
        /// MerchantCustomer.ViewSystem writes this field only while its configurationCustomer flag
        /// is set.
        /// </summary>
        public uint _SchemaCustomer;

        private ServerListenerMap _AttrCustomer;

        public bool _WrapperCustomer;

        private ProductFieldWatcher m_PoolCustomer;

        public string m_CreatorCustomer;

        public static readonly string[] dicCustomer;

        static PolicyListenerMap()
        {
            InvocationVisitorResolver.PopFilter();
            dicCustomer = new string[]
            {
                AnnotationAdvisorRule.AwakeSingleton(190640),
                AnnotationAdvisorRule.AwakeSingleton(190652),
                AnnotationAdvisorRule.AwakeSingleton(190666),
                AnnotationAdvisorRule.AwakeSingleton(190682),
                AnnotationAdvisorRule.AwakeSingleton(190692),
                AnnotationAdvisorRule.AwakeSingleton(190702)
            };
        }

        /// <summary>
        /// MerchantCustomer.ViewSystem uses these defaults (0, 0f, 2.5f, schema 0) to fill unused
        /// slots.
        /// </summary>
        public PolicyListenerMap()
        {
            InvocationVisitorResolver.PopFilter();
            m_ValueCustomer = 0U;
            m_ProducerCustomer = 0f;
            m_IdentifierCustomer = 2.5f;
            _SchemaCustomer = 0U;
            _AttrCustomer = ServerListenerMap.PEAK;
            _WrapperCustomer = true;
            m_PoolCustomer = new ProductFieldWatcher();
            m_CreatorCustomer = "";
        }

        /// <summary>
        /// Performs a linear, case-sensitive search and returns the index of the first match, or
        /// -1. A null argument also gives -1 because Equals(null) is false.
        /// </summary>
        public static int SelectSystem(string def)
        {
            for (int singleton = 0; singleton < dicCustomer.Length; singleton++)
            {
                if (dicCustomer[singleton].Equals(def))
                {
                    return singleton;
                }
            }
            return -1;
        }

        /// <summary>
        /// Is the inverse of SelectSystem. Any index outside the table, such as -1 or 6, returns
        /// "".
        /// </summary>
        public static string StopSystem(int assetend)
        {
            if (assetend >= 0 && assetend < dicCustomer.Length)
            {
                return dicCustomer[assetend];
            }
            return "";
        }

        /// <summary>
        /// Replaces the watcher with a fresh one, which drops any watcher set through CountSystem
        /// and the m_SpecificationError that DefineSystem stored in it. _AttrCustomer is kept.
        /// </summary>
        public void reset()
        {
            _WrapperCustomer = false;
            m_PoolCustomer = new ProductFieldWatcher();
        }

        public ServerListenerMap AssetSystem()
        {
            return _AttrCustomer;
        }

        /// <summary>
        /// Updates only the current watcher, so a watcher attached later through reset or
        /// CountSystem does not receive this value.
        /// </summary>
        public void DefineSystem(ServerListenerMap config)
        {
            _AttrCustomer = config;
            if (m_PoolCustomer != null)
            {
                m_PoolCustomer.m_SpecificationError = config;
            }
        }

        public ProductFieldWatcher LogoutSystem()
        {
            return m_PoolCustomer;
        }

        /// <summary>
        /// A null argument is ignored, which keeps m_PoolCustomer non-null for ConcatSystem.
        /// </summary>
        public void CountSystem(ProductFieldWatcher def)
        {
            if (def == null)
            {
                return;
            }
            m_PoolCustomer = def;
        }

        /// <summary>
        /// Copies fields from info, calls ManageIterator, and then sets three watcher fields from
        /// this entry's own values rather than from info. m_SpecificationError is not taken from
        /// info, and a null info throws NullReferenceException.
        /// </summary>
        public void ConcatSystem(ProductFieldWatcher info)
        {
            m_PoolCustomer.m_SingletonError = info.m_SingletonError;
            m_PoolCustomer.m_BroadcasterError = info.m_BroadcasterError;
            m_PoolCustomer.m_WatcherError = info.m_WatcherError;
            m_PoolCustomer._WorkerError = info._WorkerError;
            m_PoolCustomer.m_ParameterError = info.m_ParameterError;
            m_PoolCustomer.attributeError = info.attributeError;
            m_PoolCustomer.ManageIterator();
            m_PoolCustomer.m_ServerError = m_ValueCustomer;
            m_PoolCustomer.mappingError = m_ProducerCustomer;
            m_PoolCustomer.configError = m_IdentifierCustomer;
            m_PoolCustomer.m_SetterError = info.m_SetterError;
            m_PoolCustomer.containerError = info.containerError;
            m_PoolCustomer._CollectionError = info._CollectionError;
            m_PoolCustomer._InterpreterError = info._InterpreterError;
            m_PoolCustomer.templateError = info.templateError;
        }

        /// <summary>
        /// The copy does not receive the watcher and gets a fresh one from the constructor instead.
        /// _AttrCustomer is assigned directly rather than through DefineSystem, so the new
        /// watcher's m_SpecificationError is not updated.
        /// </summary>
        public PolicyListenerMap InitSystem()
        {
            return new PolicyListenerMap
            {
                m_ValueCustomer = m_ValueCustomer,
                m_ProducerCustomer = m_ProducerCustomer,
                m_IdentifierCustomer = m_IdentifierCustomer,
                _SchemaCustomer = _SchemaCustomer,
                _AttrCustomer = _AttrCustomer,
                _WrapperCustomer = _WrapperCustomer,
                m_CreatorCustomer = m_CreatorCustomer
            };
        }
    }
}
