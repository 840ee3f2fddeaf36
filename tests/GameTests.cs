// One short test for each thing the game does, driven through the scene player/ builds, then the rules those rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public GameTests()
    {
        PlayerPrefs.UseFile(null);
        UnityEngine.Random.InitState(7);
        Console.SetOut(output);
    }

    public void Dispose() => Console.SetOut(console);

    static Game Launch(int level = 1, bool tutorial = false, float aspect = 0.5625f)
    {
        LevelParameters.UserLevel = level;
        LevelParameters.OnTutorial = tutorial;
        return new Game(aspect);
    }

    static int Score(Game game) => int.Parse(game.ui.scoreInGameTxt.text);

    static Car PutCarInPath(Game game, float ahead)
    {
        var car = game.levels.activeCars.First(c => c.running);
        car.transform.position = new Vector3(0, 0, game.car.transform.position.z + ahead);
        return car;
    }

    static void Crash(Game game)
    {
        PutCarInPath(game, 1.2f);
        game.Do("wait 0.3");
    }

    static Game TurboFrom(float z)
    {
        var game = Launch();
        game.car.transform.position = new Vector3(0, 0, z);
        game.Do("tap");
        game.Do("wait 2.6");
        return game;
    }

    static void Finish(Game game)
    {
        game.car.transform.position = new Vector3(0, 0, game.car.finishLine);
        game.Do("wait 0.2");
    }

    static List<Car> Pool(LevelManager levels, CarType type) => type == CarType.shortCar ? levels.passiveCarsShort
        : type == CarType.normalCar ? levels.passiveCars : type == CarType.middleCar ? levels.passiveCarsMiddle : levels.passiveCarsLong;

    [Theory]
    [InlineData(0.48f, 21)]
    [InlineData(0.49f, 20)]
    [InlineData(0.55f, 19)]
    [InlineData(0.6f, 18)]
    [InlineData(0.65f, 16)]
    [InlineData(0.7f, 15)]
    public void CameraFieldOfViewFollowsScreenAspect(float aspect, float fieldOfView)
    {
        Assert.Equal(fieldOfView, Launch(aspect: aspect).camera.fieldOfView);
    }

    [Fact]
    public void LaunchInitialisesServicesAndActivatesAgainOnResume()
    {
        var game = Launch();
        Assert.Contains("[GameAnalytics] initialised", output.ToString());
        Assert.Single(output.ToString().Split("[Facebook] app activation sent").Skip(1));
        game.Do("pause");
        Assert.Single(output.ToString().Split("[Facebook] app activation sent").Skip(1));
        game.Do("resume");
        Assert.Equal(2, output.ToString().Split("[Facebook] app activation sent").Length - 1);
    }

    [Fact]
    public void LevelIsBuiltFromRoadsWithCarsAndTheNextReusesThem()
    {
        var game = Launch();
        var levels = game.levels;
        Assert.Equal(levels.activeRoads.Max(r => r.position.z) + 2, levels.finishLine.position.z, 3);
        Assert.Equal(levels.finishLine.position.z, game.car.finishLine);
        Assert.All(levels.activeRoads, road => Assert.InRange(levels.activeCars.Count(c => Math.Abs(c.transform.position.z - road.position.z) < 0.5f), 1, 4));

        var roads = levels.activeRoads.ToList();
        var cars = levels.activeCars.ToList();
        LevelParameters.UserLevel = 2;
        game.ui.NextLevel();
        Assert.Equal(Math.Max(roads.Count, levels.activeRoads.Count), levels.activeRoads.Concat(levels.passiveRoads).Union(roads).Count());
        Assert.Equal(Math.Max(cars.Count, levels.activeCars.Count), levels.activeCars.Concat(levels.passiveCars).Union(cars).Count());
    }

    [Fact]
    public void TrafficDrivesAtItsSpeedAndStopsAtGameOver()
    {
        var game = Launch();
        var car = game.levels.activeCars.First(c => c.running && Math.Abs(c.transform.position.x) < 5);
        var x = car.transform.position.x;
        game.Do("wait 1");
        Assert.Equal(x + car.speed * car.speedMultilier, car.transform.position.x, 1);

        MyCar.gameState = GameState.onGameOver;
        x = car.transform.position.x;
        game.Do("wait 1");
        Assert.Equal(x, car.transform.position.x);
    }

    [Fact]
    public void ThemeCyclesWithTheLevel()
    {
        var game = Launch(level: 5);
        Assert.Equal("desertRoad", game.themes.roadMaterial.mainTexture.name);
        Assert.Equal("desertRoad", game.themes.roadHorizontalMaterial.mainTexture.name);
        Assert.Equal("desertBg", game.themes.bgMaterial.mainTexture.name);
    }

    [Fact]
    public void HoldBrakesReleaseDrivesAndTheBarsFill()
    {
        var game = Launch();
        game.Do("tap");
        game.Do("wait 0.5");
        Assert.Equal(8, game.car.currentSpeed);
        var z = game.car.transform.position.z;
        Assert.Equal((int)z, Score(game));
        Assert.Equal(z / game.car.finishLine, game.ui.fillBar.fillAmount, 2);
        Assert.Equal(0.2f, game.ui.turboBar.fillAmount, 1);

        game.Do("hold");
        game.Do("wait 0.3");
        z = game.car.transform.position.z;
        game.Do("wait 0.2");
        Assert.Equal(z, game.car.transform.position.z);
        Assert.InRange(game.ui.turboBar.fillAmount, 0, 0.01f);

        game.Do("release");
        game.Do("wait 0.3");
        Assert.Equal(8, game.car.currentSpeed);
        Assert.True(game.car.transform.position.z > z);
    }

    [Fact]
    public void TurboSmashesCarsForFiftyEach()
    {
        var game = TurboFrom(-80);
        Assert.Equal(17, game.car.lastSpeed);
        Assert.True(game.car.turboParticle.activeSelf);
        Assert.NotEqual(0, game.camera.transform.position.magnitude);

        var hit = PutCarInPath(game, 2);
        var near = game.levels.activeCars.First(c => c.running && c != hit);
        near.transform.position = new Vector3(4, 0, hit.transform.position.z);
        game.Do("wait 0.3");
        Assert.False(hit.running);
        Assert.True(game.car.crashParticle.isPlaying);
        Assert.Equal(GameState.onGame, MyCar.gameState);
        game.Do("wait 1.5");
        Assert.False(near.running);
        Assert.True(Score(game) >= 100 && Score(game) % 50 == 0);
        game.Do("wait 0.5");
        Assert.Equal(Vector3.one.x * -25, hit.transform.position.z);
    }

    [Fact]
    public void CrashWithoutTurboEndsTheRoundAndRetriesTheLevel()
    {
        var game = Launch();
        game.Do("tap");
        game.Do("wait 0.5");
        var score = Score(game);
        Crash(game);
        Assert.Equal(GameState.onGameOver, MyCar.gameState);
        Assert.True(game.ui.gameOverPanel.activeSelf);
        Assert.True(game.ui.LastScore >= score && score > 0);
        Assert.Equal(game.ui.LastScore.ToString(), game.ui.lastScoreOnOver.text);
        Assert.Equal(game.ui.LastScore.ToString(), game.ui.bestScoreTxt.text);
        Assert.Equal(game.ui.LastScore, game.ui.BestScore);
        Assert.Equal("0", game.ui.scoreInGameTxt.text);
        Assert.Contains("design event MyMetaData:GameOverrLevel:1", output.ToString());
        Assert.Contains("design event MyMetaData:FirstGameOverrLevel:1", output.ToString());
        Assert.DoesNotContain("RoundDuration", output.ToString());

        game.Do("tap");
        Assert.Equal(GameState.onGame, MyCar.gameState);
        Assert.False(game.ui.gameOverPanel.activeSelf);
        Assert.Equal("1", game.ui.currentLevelBarTxt.text);
    }

    [Fact]
    public void FinishPassesTheLevelAndBuildsTheNext()
    {
        var game = Launch();
        game.Do("tap");
        Finish(game);
        Assert.True(game.ui.levelPassPanel.activeSelf);
        Assert.Equal("LEVEL 1", game.ui.levelPassTxt.text);
        Assert.Equal(2, LevelParameters.UserLevel);
        Assert.Contains("design event MyMetaData:ReachedLevels:2", output.ToString());
        Assert.Contains("design event MyMetaData:LevelDuration:Level1:10", output.ToString());

        var finish = game.car.finishLine;
        game.Do("tap");
        Assert.Equal(GameState.onGame, MyCar.gameState);
        Assert.False(game.ui.levelPassPanel.activeSelf);
        Assert.Equal("3", game.ui.nextLevelBarTxt.text);
        Assert.Equal("desertRoad", game.themes.roadMaterial.mainTexture.name);
        Assert.Equal(0, game.car.transform.position.z);
        Assert.NotEqual(finish, game.car.finishLine);
    }

    [Fact]
    public void TutorialRunsToItsCompletedPanel()
    {
        var game = Launch(tutorial: true);
        Assert.False(game.ui.fillBar.transform.parent.parent.gameObject.activeSelf);
        game.Do("tap");
        game.Do("wait 1.3");
        Assert.True(game.ui.tutorialHold.activeSelf);
        for (int brake = 0; brake < 2; brake++)
        {
            game.Do("wait 1.3");
            game.Do("hold");
            game.Do("wait 0.6");
            Assert.True(game.ui.tutorialRelease.activeSelf);
            game.Do("release");
        }
        Assert.Equal(TutorialState.speedup2, game.car.tutorialState);
        for (int i = 0; i < 20 && !game.ui.tutorialCompletedPanel.activeSelf; i++)
            game.Do("wait 1");
        Assert.True(game.ui.tutorialCompletedPanel.activeSelf);
        Assert.False(LevelParameters.OnTutorial);
        Assert.True(game.ui.fillBar.transform.parent.parent.gameObject.activeSelf);
    }

    [Fact]
    public void ProgressSurvivesARelaunch()
    {
        var file = Path.GetTempFileName();
        PlayerPrefs.UseFile(file);
        var game = Launch(tutorial: true);
        game.Do("tap");
        game.ui.TutorialCompleted();
        game.Do("tap");
        Finish(game);
        game.Do("tap");
        game.Do("wait 0.3");
        Crash(game);
        var best = game.ui.BestScore;

        PlayerPrefs.UseFile(file);
        File.Delete(file);
        output.GetStringBuilder().Clear();
        game = new Game(0.5625f);
        Assert.Equal(2, LevelParameters.UserLevel);
        Assert.True(game.ui.fillBar.transform.parent.parent.gameObject.activeSelf);
        Assert.Equal(best.ToString(), game.ui.lastSocreTxt.text);
        game.Do("tap");
        game.Do("wait 0.2");
        Crash(game);
        Assert.True(game.ui.LastScore < best);
        Assert.Equal(best.ToString(), game.ui.bestScoreTxt.text);
        Assert.DoesNotContain("FirstGameOverrLevel", output.ToString());
    }

    [Theory]
    [InlineData("RoundDuration", 10f, "RoundDuration:10")]
    [InlineData("RoundDuration", 20.5f, "RoundDuration:50")]
    [InlineData("RoundDuration", 500f, "RoundDuration:500")]
    [InlineData("RoundDuration", 500.5f, "RoundDuration:>500++")]
    [InlineData("LevelDuration", 10f, "LevelDuration:Level1:10")]
    [InlineData("LevelDuration", 10.5f, "LevelDuration:20")]
    [InlineData("LevelDuration", 80.5f, "LevelDuration:>80++")]
    public void AnalyticsEventsReachGameAnalyticsInTheirBuckets(string method, float duration, string name)
    {
        Launch();
        typeof(MyGa).GetMethod(method).Invoke(MyGa.instance, new object[] { duration });
        Assert.EndsWith("[GameAnalytics] design event MyMetaData:" + name + Environment.NewLine, output.ToString());
    }

    [Theory]
    [InlineData(0, 80)]
    [InlineData(1, 70)]
    [InlineData(2, 125)]
    [InlineData(6, 200)]
    public void TrackLengthGrowsWithTheLevel(int level, int distance)
    {
        LevelParameters.OnTutorial = level == 0;
        LevelParameters.UserLevel = level;
        Assert.Equal(distance, LevelParameters.GetLevelDistance());
    }

    [Fact]
    public void RoadAndEmptyRunsFollowTheLevelsRules()
    {
        int[] Runs(Func<int> run) => Enumerable.Range(0, 400).Select(_ => run()).Distinct().OrderBy(n => n).ToArray();
        LevelParameters.OnTutorial = true;
        Assert.Equal(new[] { 1, 2, 3 }, Runs(LevelParameters.GetVerticleRoadSequence));
        Assert.Equal(new[] { 1, 2, 3 }, Runs(LevelParameters.GetVerticleEmptySequence));
        LevelParameters.OnTutorial = false;
        LevelParameters.UserLevel = 1;
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Runs(LevelParameters.GetVerticleRoadSequence));
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Runs(LevelParameters.GetVerticleEmptySequence));
        LevelParameters.UserLevel = 4;
        Assert.Equal(new[] { 1, 2, 3, 4 }, Runs(LevelParameters.GetVerticleEmptySequence));
        LevelParameters.UserLevel = 12;
        Assert.Equal(Enumerable.Range(1, 10), Runs(LevelParameters.GetVerticleRoadSequence));
    }

    [Fact]
    public void CarsALaneTheirSpacingAndSpeedStayInRange()
    {
        float[] Values(Func<float> draw) => Enumerable.Range(0, 300).Select(_ => draw()).Distinct().OrderBy(v => v).ToArray();
        Assert.Equal(new[] { 1f, 2, 3 }, Values(() => LevelParameters.GetHowManyCarOnLine()));
        Assert.Equal(new[] { 5f, 6, 7 }, Values(LevelParameters.GetMinDistanceBetweenCars));
        Assert.Equal(new[] { 2f, 2.35f, 2.7f }, Values(LevelParameters.GetMinCarSpeed));
    }

    [Theory]
    [InlineData(CarType.shortCar, 1.45f)]
    [InlineData(CarType.normalCar, 1f)]
    [InlineData(CarType.middleCar, 0.8f)]
    [InlineData(CarType.longCar, 0.65f)]
    public void CarTypeSetsItsSpeedFactorAndDirection(CarType type, float factor)
    {
        var car = Launch().levels.activeCars[0];
        car.carType = type;
        car.StartEngine(new Vector3(5, 0, -50), 2, -1);
        Assert.Equal(factor, car.speedMultilier);
        Assert.Equal(-2, car.speed);
        Assert.Equal(car.leftForward.y, car.transform.eulerAngles.y);
    }

    [Fact]
    public void CarsWrapAtBothEnds()
    {
        var game = Launch();
        var cars = game.levels.activeCars;
        cars[0].StartEngine(new Vector3(9.99f, 0, -50), 2, 1);
        cars[1].StartEngine(new Vector3(-9.99f, 0, -60), 2, -1);
        game.Do("wait 0.1");
        Assert.InRange(cars[0].transform.position.x, -10, -9.5f);
        Assert.InRange(cars[1].transform.position.x, 9.5f, 10);
    }

    [Fact]
    public void TutorialTrafficStandsStillOutOfTheCarsLane()
    {
        var game = Launch(tutorial: true);
        var running = game.levels.activeCars.Where(c => c.running).ToList();
        Assert.NotEmpty(running);
        Assert.All(running, c => Assert.True(Math.Abs(c.transform.position.x) >= 2));
        var xs = running.Select(c => c.transform.position.x).ToList();
        game.Do("wait 1");
        Assert.Equal(xs, running.Select(c => c.transform.position.x));
    }

    [Fact]
    public void CarCatchingUpTakesTheSpeedOfTheCarAhead()
    {
        var game = Launch();
        var cars = game.levels.activeCars;
        cars[0].StartEngine(new Vector3(0, 0, -50), 2, 1);
        cars[1].StartEngine(new Vector3(-2.9f, 0, -50), 2.7f, 1);
        game.Do("wait 0.5");
        Assert.Equal(2, cars[1].speed);
    }

    [Fact]
    public void ClearLevelPoolsEachCarByTypeAndTheNextLevelReusesThem()
    {
        var levels = Launch(level: 9).levels;
        var cars = levels.activeCars.ToList();
        var roads = levels.activeRoads.ToList();
        Assert.True(cars.Select(c => c.carType).Distinct().Count() > 1);
        levels.ClearLevel();
        Assert.Empty(levels.activeCars);
        Assert.Empty(levels.activeRoads);
        Assert.Equal(roads.OrderBy(r => r.GetHashCode()), levels.passiveRoads.OrderBy(r => r.GetHashCode()));
        Assert.All(cars, c => Assert.Contains(c, Pool(levels, c.carType)));
        Assert.Equal(cars.Count, Enum.GetValues<CarType>().Sum(t => Pool(levels, t).Count));

        levels.CreateLevel();
        foreach (var made in levels.activeCars.Except(cars))
            Assert.Empty(Pool(levels, made.carType));
    }

    [Fact]
    public void TutorialEarlyReleaseStartsOverAndAnEarlyFinishGoesBack()
    {
        var game = Launch(tutorial: true);
        game.Do("tap");
        game.Do("wait 1.3");
        game.Do("hold");
        game.Do("wait 0.2");
        game.Do("release");
        game.Do("wait 0.1");
        Assert.True(game.ui.tutorialHold.activeSelf);
        Assert.False(game.ui.tutorialRelease.activeSelf);

        Finish(game);
        Assert.InRange(game.car.transform.position.z, 0, 5);
        Assert.False(game.ui.tutorialCompletedPanel.activeSelf);
        Assert.True(LevelParameters.OnTutorial);
    }

    [Fact]
    public void TutorialBarFillsAndDrainsThreeTimesAsFastWithoutTurbo()
    {
        var game = Launch(tutorial: true);
        game.Do("tap");
        game.Do("wait 0.8");
        Assert.InRange(game.ui.turboBar.fillAmount, 0.9f, 0.99f);
        game.Do("wait 0.5");
        Assert.True(game.car.turboParticle.activeSelf);
        Assert.False(game.car.normalParticle.activeSelf);
        game.Do("hold");
        game.Do("wait 0.3");
        Assert.InRange(game.ui.turboBar.fillAmount, 0, 0.1f);
        Assert.True(game.car.normalParticle.activeSelf);
    }

    [Fact]
    public void TurboSlowsNearItsEndAndTurnsOffAfterFourSeconds()
    {
        var game = TurboFrom(-90);
        game.Do("wait 2.8");
        Assert.False(game.car.GetComponent<Animation>().isPlaying);
        game.Do("wait 0.1");
        Assert.True(game.car.GetComponent<Animation>().isPlaying);
        var z = game.car.transform.position.z;
        game.Do("wait 0.3");
        Assert.InRange(game.car.transform.position.z - z, 0.3f * 17 * 0.4f - 0.5f, 0.3f * 17 * 0.4f + 0.5f);
        game.Do("wait 0.8");
        Assert.True(game.car.normalParticle.activeSelf);
        Assert.InRange(game.ui.turboBar.fillAmount, 0, 0.1f);
    }

    [Fact]
    public void RoundDurationIsSentWhenTheRoundPassedALevel()
    {
        var game = Launch();
        game.Do("tap");
        Finish(game);
        game.Do("tap");
        game.Do("wait 0.3");
        Crash(game);
        Assert.Contains("design event MyMetaData:RoundDuration:10", output.ToString());
        Assert.Contains("design event MyMetaData:GameOverrLevel:2", output.ToString());
    }
}
