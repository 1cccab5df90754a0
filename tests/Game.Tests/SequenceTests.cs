// Job 6: read, write and summarise level files (.seq/.seb) through SequenceParser.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SequenceTests : GameTest
{
    /// <summary>
    /// Reads a text file from the Data folder beside the test assembly; a missing sample fails the
    /// test with an exception from File.ReadAllText.
    /// </summary>
    static string Sample(string name) => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name));

    // The sample level copied into the data folder, its path stored as the game stores it.
    static string InstallSample()
    {
        // Both files are copied because the .seq header names the .seb file, which the first test
        // then opens from the same folder.
        foreach (string name in new[] { "level.seq", "level.seb" })
            File.WriteAllText(Path.Combine(Application.persistentDataPath, name), Sample(name));
        // Returns the path in its stored form; callers replace @DATA@ with
        // Application.persistentDataPath before reading.
        return "@DATA@/level.seq";
    }

    // A .seq text with the given events, each written as its body lines.
    static string Seq(params string[] events) =>
        "Header:{\n\"Title\":\"T\"\n}\n" + string.Concat(events.Select(e => "Event:{\n" + e.Replace(";", "\n") + "\n}\n"));

    /// <summary>
    /// Builds one obstacle event body. For example, Obstacle(100, "Circle", 11) gives Time:100,
    /// then an Obstacle block with Type:Circle, Position:2, Size:1 and Id:11, each on its own line
    /// once Seq turns the semicolons into line breaks. Passing "" as size leaves the Size line out.
    /// </summary>
    static string Obstacle(int time, string type, int id, string size = "Size:1;") =>
        "Time:" + time + ";Obstacle:{;Type:" + type + ";Position:2;" + size + "Id:" + id + ";}";

    /// <summary>
    /// Flattens every getter of an event into one comma-joined string, so whole event lists can be
    /// compared value by value without relying on equality of Event objects.
    /// </summary>
    static string Fields(Event e) => string.Join(",", e.getTime(), e.getType(), e.getObstacleType(), e.getZone(), e.getSize(),
        e.getID(), e.getScale(), e.getSpeed(), e.getKit(), e.getCurve(), e.getTilt(), e.getBorderType(), e.getOffsetX());

    [Fact]
    public void ReadsALevelFromDiskAndFromMemory()
    {
        // Stores the level path under the key "sequence" and reads it back with "error" as the
        // fallback value.
        LoadSceneHelper.Instance.Add("sequence", InstallSample());
        string seqPath = LoadSceneHelper.Instance.GetData("sequence", "error").ToString().Replace("@DATA@", Application.persistentDataPath);

        var seq = new SequenceParser();
        Assert.True(seq.readSEQ(seqPath));
        Assert.Equal("Night Run", seq.GetHeaderOrValue("Title"));
        var events = seq.getListOfEvents();
        // The sample must yield exactly these nine events in this order; the indexes in the
        // asserts below depend on that order.
        Assert.Equal(new[] { EventType.SPEED, EventType.STAR, EventType.STAR, EventType.OBSTACLE, EventType.OBSTACLE, EventType.OBSTACLE,
            EventType.BORDER, EventType.DUST, EventType.END }, events.Select(e => e.getType()));
        Assert.Equal(20f, events[0].getSpeed());
        Assert.Equal((7f, 0, 500), (events[1].getZone(), events[1].getID(), events[2].getID()));
        Assert.Equal((ObstacleType.SQUARE, 2f, 2), (events[3].getObstacleType(), events[3].getZone(), events[3].getSize()));
        Assert.Equal((ObstacleType.CIRCLE, 12), (events[4].getObstacleType(), events[4].getID()));
        // The last event, END, sits at time 9000, so this checks reading to the end of the file.
        Assert.Equal((BorderType.BOTH_SIDES, 2.5f, 9000L), (events[6].getBorderType(), events[7].getZone(), events[8].getTime()));

        var seb = new SequenceParser();
        // The .seb path comes from the "seb" entry of the .seq header, still in its @DATA@ form.
        Assert.True(seb.readSEB(seq.getHeaderData()["seb"].Replace("@DATA@", Application.persistentDataPath)));
        var sebEvents = seb.getListOfEvents();
        Assert.Equal(new[] { EventType.KIT, EventType.ELEMENT, EventType.CURVE, EventType.TILT }, sebEvents.Select(e => e.getType()));
        Assert.Equal(3, sebEvents[0].getKit());
        Assert.Equal((ObstacleType.CIRCLE, 1.5f, 4), (sebEvents[1].getObstacleType(), sebEvents[1].getScale(), sebEvents[1].getID()));
        Assert.Equal((0.5f, -10f), (sebEvents[2].getCurve(), sebEvents[3].getTilt()));

        // A bundled level hands the same texts over from memory.
        var seqMem = new SequenceParser();
        var sebMem = new SequenceParser();
        // Reading the same texts from memory must give field-for-field the same events as reading
        // them from disk.
        Assert.True(seqMem.ReadSeqFromMemory(Sample("level.seq")));
        Assert.True(sebMem.ReadSebFromMemory(Sample("level.seb")));
        Assert.Equal(events.Select(Fields), seqMem.getListOfEvents().Select(Fields));
        Assert.Equal(sebEvents.Select(Fields), sebMem.getListOfEvents().Select(Fields));
    }

    [Fact]
    public void WrittenTrackReadsBackTheSame()
    {
        string dir = Application.persistentDataPath;
        // Pairs each sample file with its matching in-memory reader, so the same round-trip checks
        // run once for .seq and once for .seb.
        foreach (var (name, read) in new (string, Func<SequenceParser, string, bool>)[] { ("level.seq", (p, t) => p.ReadSeqFromMemory(t)), ("level.seb", (p, t) => p.ReadSebFromMemory(t)) })
        {
            var source = new SequenceParser();
            Assert.True(read(source, Sample(name)));
            // Adds a header entry before writing, so the reread must show that header additions
            // are written out too.
            source.addHeaderEntry("Duration", "10");
            Assert.True(source.writeToFile(Path.Combine(dir, name)));

            var back = new SequenceParser();
            Assert.True(read(back, File.ReadAllText(Path.Combine(dir, name))));
            Assert.Equal(source.getListOfEvents().Select(Fields), back.getListOfEvents().Select(Fields));
            // Headers are sorted by key before comparison because their order is not part of what
            // is checked.
            Assert.Equal(source.getHeaderData().OrderBy(h => h.Key), back.getHeaderData().OrderBy(h => h.Key));
            // Version reads back as "1" without being set here, and the added Duration survives
            // the write.
            Assert.Equal(("1", "10"), (back.GetHeaderOrValue("Version"), back.GetHeaderOrValue("Duration")));
        }

        // Dropping any one of Title, Artist or Author must make writeToFile return false and leave
        // no file on disk.
        foreach (string missing in new[] { "Title", "Artist", "Author" })
        {
            var parser = new SequenceParser();
            parser.ReadSeqFromMemory(Sample("level.seq"));
            parser.getHeaderData().Remove(missing);
            Assert.False(parser.writeToFile(Path.Combine(dir, missing + ".seq")));
            Assert.False(File.Exists(Path.Combine(dir, missing + ".seq")));
        }
    }

    [Fact]
    public void SummarisesTheLevel()
    {
        var parser = new SequenceParser();
        parser.readSEQ(InstallSample().Replace("@DATA@", Application.persistentDataPath));
        SequenceInfo info = parser.GetInfo();
        // Expected counts in this order: powerUp, obstacleBack, obstacleSide, obstacleFront, their
        // four Hard variants, then totalDust, totalStar and totalStarHold.
        Assert.Equal(new[] { 1, 1, 0, 0, 0, 0, 1, 0, 1, 2, 1 }, new[] { info.powerUp, info.obstacleBack, info.obstacleSide, info.obstacleFront,
            info.powerUpHard, info.obstacleBackHard, info.obstacleSideHard, info.obstacleFrontHard, info.totalDust, info.totalStar, info.totalStarHold });
    }

    [Fact]
    public void HardOnlyObstaclesAndPowerUpsAreCountedByTheirId()
    {
        var parser = new SequenceParser();
        // Nine obstacles that differ only in time, type and Id. The expected counts show how their
        // Ids and types are split between the normal and Hard buckets: 2, 2, 0, 1 normal and 2, 1,
        // 1, 0 Hard.
        Assert.True(parser.ReadSeqFromMemory(Seq(Obstacle(100, "Circle", 11), Obstacle(200, "Circle", 22), Obstacle(300, "Circle", 14),
            Obstacle(400, "Circle", 99), Obstacle(500, "Circle", 100), Obstacle(600, "Circle", 113), Obstacle(700, "Circle", 122),
            Obstacle(800, "Square", 112), Obstacle(900, "TriangleDown", 5))));
        SequenceInfo info = parser.GetInfo();
        Assert.Equal((2, 2, 0, 1), (info.powerUp, info.obstacleFront, info.obstacleBack, info.obstacleSide));
        Assert.Equal((2, 1, 1, 0), (info.powerUpHard, info.obstacleFrontHard, info.obstacleBackHard, info.obstacleSideHard));
    }

    [Fact]
    public void InitialSpeedIsKeptAtTimeZeroWhereObstaclesAreNot()
    {
        var parser = new SequenceParser();
        // At time 0 the Speed event stays while the Square obstacle at time 0 is dropped. Events
        // that are not SPEED report a speed of 0.
        Assert.True(parser.ReadSeqFromMemory(Seq("Time:0;Speed:15", Obstacle(0, "Square", 0), Obstacle(1000, "Circle", 0), "Time:2000;End")));
        Assert.Equal(new[] { "0:SPEED:15", "1000:OBSTACLE:0", "2000:END:0" }, parser.getListOfEvents().Select(e => e.getTime() + ":" + e.getType() + ":" + e.getSpeed()));
    }

    [Fact]
    public void SquareWithoutSizeIsSizeTwoEvenAfterASizedObstacle()
    {
        var parser = new SequenceParser();
        // The Square is written with no Size line. The Circle before it has Size:1, yet the Square
        // must still read as size 2, so no size carries over from one obstacle to the next.
        Assert.True(parser.ReadSeqFromMemory(Seq(Obstacle(1000, "Circle", 0), Obstacle(2000, "Square", 0, ""))));
        Assert.Equal(2, parser.getListOfEvents()[1].getSize());
    }

    [Fact]
    public void BlocksOpenedOnTheNextLineBlankHeaderLinesAndEmptyValuesAreRead()
    {
        var seq = new SequenceParser();
        // "Obstacle:;{" splits into a line "Obstacle:" and a line "{", so the block opens on the
        // next line. "Star:" has an empty value, and a whitespace-only line is put into the
        // header.
        Assert.True(seq.ReadSeqFromMemory(Seq("Time:1000;Obstacle:;{;Type:Circle;Position:2;Size:1;Id:0;}", "Time:2000;Star:;Dust:1.5", "Time:3000;End")
            .Replace("Header:{\n", "Header:{\n \t\n")));
        // The 2000 event, with an empty Star value and Dust:1.5, is expected to read as DUST.
        Assert.Equal(new[] { "1000:OBSTACLE:CIRCLE", "2000:DUST:NO_OBSTACLE", "3000:END:NO_OBSTACLE" },
            seq.getListOfEvents().Select(e => e.getTime() + ":" + e.getType() + ":" + e.getObstacleType()));
        Assert.Equal("T", seq.GetHeaderOrValue("Title"));
        var seb = new SequenceParser();
        // The .seb text opens its Element block on the next line and leaves Scale empty; both
        // events must still be read.
        Assert.True(seb.ReadSebFromMemory("Event:{\nTime:100\nKit:2\n}\nEvent:{\nTime:200\nElement:\n{\nType:Circle\nScale:\nPosition:1\n}\n}\n"));
        Assert.Equal(new[] { EventType.KIT, EventType.ELEMENT }, seb.getListOfEvents().Select(e => e.getType()));
    }

    [Fact]
    public void FileWithOneOrNoValidEventIsRefused()
    {
        string path = Path.Combine(Application.persistentDataPath, "one.seq");
        // Four events, of which at most one (the End) is expected to be valid. The Hexagon type,
        // the Middle border and the event with no Time are not, so readSEQ must refuse the file.
        File.WriteAllText(path, Seq("Time:1000;End", Obstacle(2000, "Hexagon", 0), "Time:3000;Border:Middle", "Speed:10"));
        Assert.False(new SequenceParser().readSEQ(path));
        // A path with no file behind it returns false rather than throwing.
        Assert.False(new SequenceParser().readSEQ(Path.Combine(Application.persistentDataPath, "none.seq")));
        Assert.False(new SequenceParser().ReadSeqFromMemory(string.Empty));
        // A .seb text with a header and a Star element is refused.
        Assert.False(new SequenceParser().ReadSebFromMemory("Header:{\n}\nEvent:{\nTime:100\nElement:{\nType:Star\n}\n}\n"));
    }
}
