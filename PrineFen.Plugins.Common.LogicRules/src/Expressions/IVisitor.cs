/*
 * Visitor over logic-rule expressions, with one overload per expression kind.
 */
namespace PrineFen.Plugins.Common.LogicRules.Expressions
{
  public interface IVisitor
  {
    void Visit(BinaryExpression expression);

    void Visit(UnaryExpression expression);

    void Visit(Variable variable);
  }
}
