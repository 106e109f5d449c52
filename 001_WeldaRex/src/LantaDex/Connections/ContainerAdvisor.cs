/*
 * Holds two strings and two integers. The constructor calls InvocationVisitorResolver.PopFilter,
 * fills the strings from AnnotationAdvisorRule.AwakeSingleton and sets the integers to 3 and 5.
 * ViewThread builds a new instance, so that constructor work runs again before all four fields are
 * overwritten with this instance's values.
 */
using System;
using WeldaRex.Rules;
using WeldaRex.Resolver;
namespace LantaDex.Connections
{
  public class ContainerAdvisor
  {
    public string _CollectionAdvisor;
    public Int32 m_InterpreterAdvisor;
    public Int32 _TemplateAdvisor;
    public string merchantAdvisor;
    public ContainerAdvisor ViewThread()
    {
      ContainerAdvisor viz = new ContainerAdvisor();
      viz._CollectionAdvisor = _CollectionAdvisor;
      viz.m_InterpreterAdvisor = m_InterpreterAdvisor;
      viz._TemplateAdvisor = _TemplateAdvisor;
      viz.merchantAdvisor = merchantAdvisor;
      return viz;
    }
    public ContainerAdvisor()
    {
      InvocationVisitorResolver.PopFilter();
      _CollectionAdvisor = AnnotationAdvisorRule.AwakeSingleton(5552);
      m_InterpreterAdvisor = 3;
      _TemplateAdvisor = 5;
      merchantAdvisor = AnnotationAdvisorRule.AwakeSingleton(28658);
    }
  }
}
