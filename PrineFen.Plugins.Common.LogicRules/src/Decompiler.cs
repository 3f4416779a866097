/*
 * Rebuilds a readable formula string from a packed instruction array by running the same
 * single-register model in reverse. Formula plays the register and the string stack plays local
 * memory. Each decoded word calls the overridden emit method for its action, and that method
 * rewrites Formula using the word's operand. lastPriority keeps the precedence of the operator
 * that last built Formula, so the next operator can decide whether to wrap it in parentheses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using PrineFen.Plugins.Common.LogicRules.Exceptions;

namespace PrineFen.Plugins.Common.LogicRules
{
  public class Decompiler : CodeInterpreter
  {
    #region Fields

    private const string ParenthesisTemplate = "({0})";
    private const string UnaryActionTemplate = "{0}{1}";
    /// <summary>
    /// The arguments are symbol, left and right, so the output reads "left symbol right", for
    /// example "memGL.1 &amp; cnTP.2".
    /// </summary>
    private const string BinaryActionTemplate = "{1} {0} {2}";

    private readonly CultureInfo culture;
    /// <summary>
    /// Holds formulas saved by MoveRegToMem words aimed at local memory. GetOperand pops the top
    /// entry when an operand refers to local memory, so saves and uses pair up last in, first out.
    /// </summary>
    private readonly Stack<String> stack;
    #endregion

    #region Runtime properties

    /// <summary>
    /// These fields are set from the current word before its method runs. MoveToReg,
    /// DoBinaryOperation and GetOperand read them instead of taking parameters.
    /// </summary>
    private byte operandIndex;
    private EAction action;
    private EData operandType;
    private int lastPriority;
    #endregion

    #region Built-in properties
    /// <summary>
    /// Formula
    /// </summary>
    public String Formula { get; private set; }
    #endregion

    #region Constructor
    public Decompiler()
    {
      stack = new Stack<String>();
      Formula = null;
      culture = new CultureInfo("en-US");
    }
    #endregion

    #region Memory methods

    /// <summary>
    /// Pulls from memory.
    /// </summary>
    protected override void PullFromMemory()
    {
      stack.Pop();
    }

    /// <summary>
    /// Pushes to memory.
    /// </summary>
    protected override void PushToMemory()
    {
      stack.Push(Formula);
    }

    /// <summary>
    /// Moves to reg.
    /// </summary>
    protected override void MoveToReg()
    {
      // A load starts a new formula with no operator, so the precedence resets to 0 and no later
      // operator wraps a bare operand.
      lastPriority = 0;
      Formula = GetOperand(operandType, operandIndex);
    }

    #endregion

    #region Logic methods

    /// <summary>
    /// Assignment.
    /// </summary>
    protected override void Assign()
    {
      DoBinaryOperation(Operation.ECode.Assign);
    }

    /// <summary>
    /// Bitwise OR operation.
    /// </summary>
    protected override void BitwiseOr()
    {
      DoBinaryOperation(Operation.ECode.BitwiseOr);
    }

    /// <summary>
    /// Bitwise XOR operation.
    /// </summary>
    protected override void BitwiseXor()
    {
      DoBinaryOperation(Operation.ECode.BitwiseXor);
    }

    /// <summary>
    /// Bitwise AND operation.
    /// </summary>
    protected override void BitwiseAnd()
    {
      DoBinaryOperation(Operation.ECode.BitwiseAnd);
    }

    /// <summary>
    /// Negation the value 
    /// </summary>
    protected override void Negate()
    {
      // Negation has priority 0, so anything built by another operator gets parentheses. "memGL.1
      // & memGL.2" becomes "!(memGL.1 & memGL.2)", while a bare operand gives "!memGL.1".
      Formula = CodeOperation[Operation.ECode.Negation].Symbol + WrapToParenthesis(Operation.ECode.Negation);
      lastPriority = CodeOperation[Operation.ECode.Negation].Priority;
    }

    #endregion

    #region Public methods
    /// <summary>
    /// Decompile the instructions
    /// </summary>
    /// <param name="arInstructions"></param>
    public void Decompile(ushort[] arInstructions)
    {
      Debug.Assert(arInstructions != null);

      // Each call starts a fresh formula, but the stack is not cleared here.
      Formula = null;
      lastPriority = 0;
      int i = 0;
      // Reading stops at the end of the array or at the first word whose action bits are
      // EndOperation (0x1F) or NoAction (0). A zero-filled tail therefore ends the program.
      while ((i < arInstructions.Length) && ((arInstructions[i] & (ushort) EMask.Action) >> ((int) EShift.Action) != (byte) EAction.EndOperation) &&
             ((arInstructions[i] & (ushort) EMask.Action) >> ((int) EShift.Action) != (byte) EAction.NoAction))
      {
        // Bits 11 to 15 hold the action, bits 6 to 10 the data area and bits 0 to 5 the index. For
        // example, 0x0943 decodes to MoveToReg, MemoryGlobal and index 3, which renders as
        // "memGL.3".
        action = (EAction) ((arInstructions[i] & (ushort) EMask.Action) >> ((int) EShift.Action));
        operandType = (EData) ((arInstructions[i] & (ushort) EMask.Data) >> ((int) EShift.Data));
        operandIndex = (byte) (arInstructions[i] & (ushort) EMask.Index);

        switch (action)
        {
          case EAction.NoAction:
            break;
          case EAction.EndOperation:
            break;
          case EAction.MoveToReg:
            MoveToReg();
            break;
          // A store to global memory shows as an "-> memGL.n" assignment. A store to cycle memory
          // is written as an assignment and also pushed. Any other target, such as a local slot,
          // only saves the current formula for a later operand to pop.
          case EAction.MoveRegToMem:
            if (EData.MemoryGlobal == operandType)
            {
              Assign();
            }
            else
            {
              if (EData.MemoryCycle == operandType)
                Assign();
              PushToMemory();
            }
            break;
          case EAction.Negation:
            Negate();
            break;
          case EAction.BitwiseOr:
            BitwiseOr();
            break;
          case EAction.BitwiseAnd:
            BitwiseAnd();
            break;
          case EAction.BitwiseXor:
            BitwiseXor();
            break;
          // Action codes without a case, such as 3 or 8 to 0x1E, throw.
          default:
            throw new ArgumentOutOfRangeException();
        }
        i++;
      }
    }
    #endregion

    #region Service methods 

    private void DoBinaryOperation(Operation.ECode opCode)
    {
      // The left side is Formula, parenthesized if needed, and the right side is the current
      // word's operand.
      Formula = String.Format(BinaryActionTemplate,
                              CodeOperation[opCode].Symbol,
                              WrapToParenthesis(opCode),
                              GetOperand(operandType, operandIndex));

      lastPriority = CodeOperation[opCode].Priority;
    }

    private String WrapToParenthesis(Operation.ECode opCode)
    {
      // Parentheses are added only when the last operator binds more loosely than the new one. "a
      // | b" (priority 2) followed by And (priority 1) becomes "(a | b) & c", while "a & b"
      // followed by Or stays unwrapped. Equal priorities, such as Or then Xor, are not wrapped,
      // which keeps left-to-right grouping.
      return (lastPriority > CodeOperation[opCode].Priority) ? '(' + Formula + ')' : Formula;
    }
    #endregion

    #region Private methods
    private String GetOperand(EData operand, byte index)
    {
      switch (operand)
      {
        // NoData renders as an empty operand.
        case EData.NoData:
          return "";
        case EData.SysStatusGlobal:
          return string.Format("sysGL.{0}", index);
        case EData.SysStatusError:
          return string.Format("sysER.{0}", index);
        case EData.SysStatusWarning:
          return string.Format("sysWR.{0}", index);
        case EData.MemorySetPC:
          return string.Format("memPC.{0}", index);
        case EData.MemoryGlobal:
          return string.Format("memGL.{0}", index);
        case EData.MemoryCycle:
          return string.Format("memCY.{0}", index);
        case EData.MemoryLocal:
          // A local memory operand is the formula saved on the stack; it is always wrapped in
          // parentheses and then removed. With an empty stack, Peek throws
          // InvalidOperationException.
          var localOperand = '(' + stack.Peek() + ')';
          PullFromMemory();
          return localOperand;
        case EData.StatusFrequency:
          return string.Format("stFREQ.{0}", index);
        case EData.StatusVariable:
          return string.Format("stVAR.{0}", index);
        case EData.cnTestPoint:
          return string.Format("cnTP.{0}", index);
        case EData.cnTestStability:
          return string.Format("cnST.{0}", index);
        case EData.cnTestJumpFlag:
          return string.Format("cnJF.{0}", index);
        case EData.cnTestJumpActive:
          return string.Format("cnJA.{0}", index);
        case EData.cnTestTrend:
          return string.Format("cnLT.{0}", index);
        default:
          throw new ArgumentOutOfRangeException("operand", operand, null);
      }
    }
    #endregion

    #region Static initializer

    /// <summary>
    /// A higher priority binds more loosely, with Assign at 3 the loosest. Only DoBinaryOperation
    /// and Negate read this table.
    /// </summary>
    private static readonly SortedDictionary<Operation.ECode, Operation> CodeOperation = new SortedDictionary<Operation.ECode, Operation>
      {
        /* Priority:
         * 0 - Negation
         * 1 - Conjuction
         * 2 - Logical sum
         */
        {Operation.ECode.Assign, new Operation(Operation.ECode.Assign, 3, "->")},
        {Operation.ECode.BitwiseOr, new Operation(Operation.ECode.BitwiseOr, 2, "|")},
        {Operation.ECode.BitwiseXor, new Operation(Operation.ECode.BitwiseXor, 2, "^")},
        {Operation.ECode.BitwiseAnd, new Operation(Operation.ECode.BitwiseAnd, 1, "&")},
        {Operation.ECode.Negation, new Operation(Operation.ECode.Negation, 0, "!")}
      };
    #endregion
  }
}
