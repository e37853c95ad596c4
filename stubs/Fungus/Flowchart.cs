// Replacement for Fungus's Flowchart, Block and the two commands the scene uses: Say (prints the line,
// as a Say dialog would show it) and InvokeMethod (calls a method by name, as Invoke Method does).
// A block runs its commands in order, one a frame. The scene authors the blocks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fungus
{
    public abstract class Command
    {
        public abstract void Execute();
    }

    public class Say : Command
    {
        public string character;
        public string storyText;

        public override void Execute() => Console.WriteLine($"{character}: \"{storyText}\"");
    }

    public class InvokeMethod : Command
    {
        public Component targetObject;
        public string targetMethod;
        public object[] methodParameters = new object[0];

        public override void Execute()
        {
            var m = targetObject.GetType().GetMethod(targetMethod);
            if (m == null) Debug.LogError($"[Fungus] {targetObject.GetType().Name} has no method {targetMethod}");
            else m.Invoke(targetObject, methodParameters);
        }
    }

    public class Block
    {
        public string blockName;
        public List<Command> commandList = new List<Command>();
        internal bool executing;
    }

    public class Flowchart : MonoBehaviour
    {
        public List<Block> blocks = new List<Block>();

        /// <summary>Starts the block; false if it is still running or there is none of that name.</summary>
        public bool ExecuteBlock(string blockName)
        {
            var block = blocks.Find(b => b.blockName == blockName);
            if (block == null)
            {
                Debug.LogError($"[Fungus] Block {blockName} does not exist");
                return false;
            }
            if (block.executing) return false;
            return StartCoroutine(Run(block)) != null;
        }

        IEnumerator Run(Block block)
        {
            block.executing = true;
            try
            {
                foreach (var command in block.commandList.ToArray())
                {
                    command.Execute();
                    yield return null;
                }
            }
            finally
            {
                block.executing = false;
            }
        }
    }
}
