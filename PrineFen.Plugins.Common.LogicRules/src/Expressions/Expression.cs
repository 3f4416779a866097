/*
 * The abstract base of tree nodes; Accept lets each node call the visitor overload for its own
 * type.
 */
namespace PrineFen.Plugins.Common.LogicRules.Expressions
{
  public abstract class Expression
  {
    #region Visitor

    public abstract void Accept(IVisitor visitor);
    #endregion
  }
}
