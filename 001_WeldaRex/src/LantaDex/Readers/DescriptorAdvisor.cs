/*
 * Tries a list of items in parallel and records which succeed. The constructor starts one thread
 * per item running CancelAnnotation. That method builds an Interpreter, calls ViewAdvisor and
 * DestroyField, and on success adds the item to _TokenizerAdvisor. The constructor waits until a
 * success, until every thread has finished, or 61 seconds. SetAnnotation then returns the first
 * success or null.
 */
using System;
using System.Collections.Generic;
using WeldaRex.Filters;
using WeldaRex.Rules;
using System.Threading;
namespace LantaDex.Readers
{
    public class DescriptorAdvisor
    {
        private HelperField _InitializerAdvisor;
        /// <summary>
        /// Successful items in completion order; also the lock and monitor object the constructor
        /// waits on.
        /// </summary>
        private List<string> _TokenizerAdvisor;
        /// <summary>
        /// Items whose threads have not yet finished.
        /// </summary>
        private List<string> _AuthenticationAdvisor;
        public string SetAnnotation()
        {
            if (_TokenizerAdvisor.Count == 0) return null;
            return _TokenizerAdvisor[0];
        }
        public DescriptorAdvisor(List<string> item, int cust_offset)
        {
            WeldaRex.Resolver.InvocationVisitorResolver.PopFilter();
            _InitializerAdvisor = HelperField.CalculateError();
            _TokenizerAdvisor = new List<string>();
            _AuthenticationAdvisor = new List<string>();
            try
            {
                Thread[] tr = new Thread[item.Count];
                _AuthenticationAdvisor.AddRange(item);
                for (int x = 0; x < item.Count; x++)
                {
                    // Copying into a per-iteration local makes each lambda capture its own item,
                    // not the shared loop variable.
                    string v_m = item[x];
                    tr[x] = new Thread(() => CancelAnnotation(v_m, cust_offset));
                }
                // Threads start while the lock is held, so none can pulse before Monitor.Wait
                // releases it; the first pulse ends the wait and remaining threads keep running.
                lock (_TokenizerAdvisor)
                {
                    foreach (var itemThread in tr)
                    {
                        itemThread.Start();
                    }
                    // With no items nothing is waited for, and SetAnnotation returns null.
                    if (tr.Length > 0)
                    {
                        Monitor.Wait(_TokenizerAdvisor, 61 * 1000);
                    }
                }
            }
            catch (Exception ex)
            {
                _InitializerAdvisor.CompareError(ex);
            }
        }
        private void CancelAnnotation(string def, int resultLow)
        {
            Interpreter ith = null;
            bool ls = false;
            try
            {
                ith = new Interpreter();
                ith.ViewAdvisor(def, resultLow, true);
                ith.DestroyField(Models.FactoryAnnotationModel.policyVisitor);
                _InitializerAdvisor.log(AnnotationAdvisorRule.AwakeSingleton(51356) + def);
                lock (_TokenizerAdvisor)
                {
                    _TokenizerAdvisor.Add(def);
                }
                ls = true;
                
                return;
            }
            catch (Exception ex)
            {
                _InitializerAdvisor.CompareError(ex);
            }
            finally
            {
                // StopAdvisor runs whether or not ViewAdvisor succeeded; the success pulse wakes
                // the constructor early.
                try
                {
                    if (ith != null)
                    {
                        ith.StopAdvisor(false);
                    }if(ls)
                    {
                        lock (_TokenizerAdvisor)
                        {
                            Monitor.Pulse(_TokenizerAdvisor);
                        }
                    }
                }catch (Exception ex) { _InitializerAdvisor.CompareError(ex); }
                // Removing the item on success and on failure lets the last thread to finish
                // pulse, so a run where all fail ends the wait before 61 seconds.
                try
                {
                    lock (_AuthenticationAdvisor)
                    {
                        _AuthenticationAdvisor.Remove(def);
                    }
                    if(_AuthenticationAdvisor.Count==0)
                    {
                        lock (_TokenizerAdvisor)
                        {
                            Monitor.Pulse(_TokenizerAdvisor);
                        }
                    }
                }
                catch (Exception ex) { _InitializerAdvisor.CompareError(ex); }
            }

        }
    }
}
