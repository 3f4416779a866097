/*
 * Encodes an expression tree into a fixed array of 16-bit instruction words by implementing the
 * emit methods that CodeGeneratorBase calls. Each action appends a word holding only its action
 * bits. The Variable visit or PullFromMemory then writes the data area and index into that last
 * word. instrIndex tracks the last written word and memoryIndex the next free local slot; nothing
 * resets them, so one instance encodes one tree.
 */
using System;
using PrineFen.Plugins.Common.LogicRules.Expressions;
using PrineFen.Plugins.Common.LogicRules.Properties;
using System.Resources;

namespace PrineFen.Plugins.Common.LogicRules
{
  public class InstructionCodeGen : CodeGeneratorBase
  {
    /// <summary>
    /// Index of the last written word, or -1 while nothing is written; InstrNum is one more than
    /// this.
    /// </summary>
    private int instrIndex;
    /// <summary>
    /// Next free local memory slot, ranging from 0 to MAX_MEMORY_CAPACITY.
    /// </summary>
    private byte memoryIndex;

    #region Constructor

    public InstructionCodeGen()
    {
      memoryIndex = 0;
      instrIndex = -1;
      Instructions = new UInt16[MAX_INSTRUCTION_NUM];
    }
    #endregion

    public UInt16[] Instructions { get; }

    public int InstrNum => instrIndex + 1;

    #region Assign to instructions

    public override void Visit(Variable variable)
    {
      // A Variable visited before any instruction gets its own MoveToReg word, so there is a word
      // to fill.
      if (instrIndex < 0)
        MoveToReg();

      // Keeps only the action bits of the last word, then ORs in the data area shifted by 6 and
      // the variable's index. For example, memoryGlobal.3 on a MoveToReg word gives 0x0800 | 5 <<
      // 6 | 3 = 0x0943.
      Instructions[instrIndex] &= (UInt16) (EMask.Action);
      // Variable.EType and EData number their members differently (SysStatusGlobal is 0 in one and
      // 1 in the other), so each type is mapped by name rather than cast.
      switch (variable.Type)
      {
        case Variable.EType.SysStatusGlobal:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.SysStatusGlobal << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.SysStatusError:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.SysStatusError << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.SysStatusWarning:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.SysStatusWarning << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.MemorySetPC:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.MemorySetPC << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.MemoryGlobal:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.MemoryGlobal << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.MemoryCycle:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.MemoryCycle << ((int) EShift.Data) | variable.Index);
          break;
        // MemoryPort writes nothing, which leaves the word with its action bits, NoData and index
        // 0.
        case Variable.EType.MemoryPort:
          break;
        case Variable.EType.StatusFrequency:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.StatusFrequency << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.StatusVariable:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.StatusVariable << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.cnTestPoint:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.cnTestPoint << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.cnTestStability:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.cnTestStability << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.cnTestJumpFlag:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.cnTestJumpFlag << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.cnTestJumpActive:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.cnTestJumpActive << ((int) EShift.Data) | variable.Index);
          break;
        case Variable.EType.cnTestTrend:
          Instructions[instrIndex] |= (UInt16) ((byte) EData.cnTestTrend << ((int) EShift.Data) | variable.Index);
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
    #endregion

    #region Memory methods
    /// <summary>
    /// Pulls instruction from memory 
    /// </summary>
    protected override void PullFromMemory()
    {
      // Takes the slot pushed last. memoryIndex is decremented first, so after one push it goes
      // from 1 back to slot 0.
      if (memoryIndex <= 0)
        throw new IndexOutOfRangeException(Resources.StackEmpty);

      --memoryIndex;

      if (instrIndex < 0)
        MoveToReg();

      // Rewrites the operand of the last word to that local slot. That word is the operation
      // CodeGeneratorBase emitted just before this call.
      Instructions[instrIndex] &= (UInt16) (EMask.Action);
      Instructions[instrIndex] |= (UInt16) ((byte) EData.MemoryLocal << ((int) EShift.Data) | memoryIndex);
    }

    /// <summary>
    /// Pushes the instruction to memory
    /// </summary>
    protected override void PushToMemory()
    {
      // Slots 0 to 15 are available, so a seventeenth push without a pull throws.
      if (memoryIndex >= MAX_MEMORY_CAPACITY)
        throw new IndexOutOfRangeException(Resources.StackOverflow);

      IncrInstrIndex();
      // Stores the register into the next slot. The first push writes MoveRegToMem with
      // MemoryLocal slot 0, which is 0x1000 | 0x01C0 | 0 = 0x11C0.
      Instructions[instrIndex] = (UInt16) ((byte) EAction.MoveRegToMem << (int) EShift.Action | (byte) EData.MemoryLocal << (int) EShift.Data | memoryIndex);

      memoryIndex++;
    }

    /// <summary>
    /// Moves to reg.
    /// </summary>
    protected override void MoveToReg()
    {
      DoAction(EAction.MoveToReg);
    }
    #endregion

    #region Logic methods

    /// <summary>
    /// Assignment.
    /// </summary>
    protected override void Assign()
    {
      DoAction(EAction.MoveRegToMem);
    }

    /// <summary>
    /// Bitwise OR operation.
    /// </summary>
    protected override void BitwiseOr()
    {
      DoAction(EAction.BitwiseOr);
    }

    /// <summary>
    /// Bitwise XOR operation.
    /// </summary>
    protected override void BitwiseXor()
    {
      DoAction(EAction.BitwiseXor);
    }

    /// <summary>
    /// Bitwise AND operation.
    /// </summary>
    protected override void BitwiseAnd()
    {
      DoAction(EAction.BitwiseAnd);
    }

    /// <summary>
    /// Negation the value 
    /// </summary>
    protected override void Negate()
    {
      DoAction(EAction.Negation);
    }

    #endregion

    #region Service methods 
    private void DoAction(EAction eAction)
    {
      IncrInstrIndex();
      // The data area and index stay zero until a following Variable visit or PullFromMemory fills
      // them.
      Instructions[instrIndex] = (UInt16) ((byte) eAction << (int) EShift.Action);
    }

    private void IncrInstrIndex()
    {
      if (instrIndex >= 12)
        throw new IndexOutOfRangeException(Resources.LongLogicRule);
      instrIndex++;
    }
    #endregion
  }
}
