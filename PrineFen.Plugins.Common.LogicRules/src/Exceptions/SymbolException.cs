/*
 * Thrown by LogicRuleParser when a terminal token carries a symbol id it has no case for. It is
 * serializable in the same way as RuleException.
 */
using System;
using System.Runtime.Serialization;

namespace PrineFen.Plugins.Common.LogicRules.Exceptions
{
  [Serializable]
  public class SymbolException : Exception
  {
    public SymbolException(string message) : base(message)
    {
    }

    public SymbolException(string message, Exception inner) : base(message, inner)
    {
    }

    protected SymbolException(
      SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
