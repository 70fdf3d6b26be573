// Stand-in for MonoMod's IL hooking (MonoMod.Cil). There is no IL of the game here: an ILContext
// holds an instruction list that stays empty, so the cursor finds no match and hooks log their
// error if they are ever run. The stand-in never runs them.
using System;
using System.Collections.Generic;
using System.Reflection;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace MonoMod.Cil
{
    public class ILContext
    {
        public delegate void Manipulator(ILContext il);

        public readonly List<Instruction> Instrs = [];
    }

    public enum MoveType
    {
        Before,
        After
    }

    public class ILCursor(ILContext context)
    {
        public int Index;

        public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>[] predicates)
        {
            for (var i = Index; i + predicates.Length <= context.Instrs.Count; i++)
            {
                var j = 0;
                while (j < predicates.Length && predicates[j](context.Instrs[i + j])) j++;
                if (j < predicates.Length) continue;
                Index = moveType == MoveType.After ? i + predicates.Length : i;
                return true;
            }
            return false;
        }

        public void Emit(OpCode opcode) => context.Instrs.Insert(Index++, Instruction.Create(opcode));

        public void Emit(OpCode opcode, byte value) => context.Instrs.Insert(Index++, Instruction.Create(opcode, value));

        /// <summary>
        /// This always throws here, whereas MonoMod emits a call to the delegate at the cursor.
        /// </summary>
        public void EmitDelegate<T>(T cb) where T : Delegate => throw new NotSupportedException("no IL of the game here");
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchLdloc(this Instruction instr, int index) =>
            (instr.OpCode == OpCodes.Ldloc || instr.OpCode == OpCodes.Ldloc_S) && ((VariableDefinition)instr.Operand).Index == index
            || (instr.OpCode.Code - Code.Ldloc_0) == index && instr.OpCode.Code >= Code.Ldloc_0 && instr.OpCode.Code <= Code.Ldloc_3;

        public static bool MatchLdfld<T>(this Instruction instr, string name) =>
            instr.OpCode == OpCodes.Ldfld && instr.Operand is FieldReference f && f.Name == name && f.DeclaringType.Name == typeof(T).Name;

        public static bool MatchLdsfld(this Instruction instr, FieldInfo field) =>
            instr.OpCode == OpCodes.Ldsfld && instr.Operand is FieldReference f && f.Name == field.Name && f.DeclaringType.Name == field.DeclaringType.Name;

        public static bool MatchCall(this Instruction instr, out MethodReference method)
        {
            method = instr.OpCode == OpCodes.Call ? instr.Operand as MethodReference : null;
            return method != null;
        }
    }
}
