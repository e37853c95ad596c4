using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The game keeps singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh example scene and plays it through the example's commands, as a player types them.
/// </summary>
public abstract class GameTest
{
    protected readonly ShopScene scene;
    protected readonly Commands player;
    protected readonly StringWriter screen = new StringWriter();

    protected GameTest()
    {
        Engine.Reset();
        scene = ShopScene.Build();
        player = new Commands(scene, screen);
        Commands.Frames(1f);
    }

    protected void Do(params string[] lines)
    {
        foreach (var line in lines) player.Run(line);
    }

    protected static GameObject Obj(string name) => Commands.Find(name);
    protected static T Get<T>(string name) => Commands.Find(name).GetComponent<T>();
    protected static int Score => ScoreManager.instance.totalScore;

    protected void AnswerAll() => Do("click QuestionButton(Clone)#1", "click QuestionButton(Clone)#2", "click QuestionButton(Clone)#3");

    protected void ServeCustomer(string mask)
    {
        AnswerAll();
        Do("click Mask_" + mask, "click GoCraftButton", "click FinishButton");
    }

    protected static T Private<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
}
