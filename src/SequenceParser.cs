/*
 * Reads and writes a line-based text format of brace-delimited header and event blocks, in two
 * dialects: one where events nest Obstacle blocks and one where they nest Element blocks. Each
 * reader upper-cases lines for keyword matching and runs a state machine that fills one scratch
 * Event. At each closing brace, a validated copy of that event goes into listOfEvents and the
 * scratch event is cleared. Header lines go into headerData in their original case. The public
 * read methods then drop invalid events and sort by time; writeToFile writes the header and events
 * back in the same keyword syntax, and GetInfo counts obstacles, dust and stars.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal class SequenceParser
{
	/// <summary>
	/// writeToFile writes this as the Version header value, but only when headerData has no Version
	/// key (compared case-insensitively).
	/// </summary>
	private const string PARSER_VERSION = "1";

	/// <summary>
	/// writeToFile compares the header keys named by this constant and the next three
	/// case-insensitively; if Title, Artist or Author is missing, nothing is written.
	/// </summary>
	private const string KEY_WORD_HEADER_VERSION = "Version";

	private const string KEY_WORD_HEADER_TITLE = "Title";

	private const string KEY_WORD_HEADER_ARTIST = "Artist";

	private const string KEY_WORD_HEADER_AUTHOR = "Author";

	/// <summary>
	/// Keyword constants are written in mixed case, but every reader compares them through ToUpper
	/// against an upper-cased line, so keywords in a file match in any case.
	/// </summary>
	private const string KEY_WORD_HEADER = "Header";

	private const string KEY_WORD_EVENT = "Event";

	private const string KEY_WORD_OBSTACLE = "Obstacle";

	private const string KEY_WORD_OBSTACLE_TYPE = "Type";

	private const string KEY_WORD_OBSTACLE_SQUARE = "Square";

	private const string KEY_WORD_OBSTACLE_CIRCLE = "Circle";

	private const string KEY_WORD_OBSTACLE_TRIANGLE_UP = "TriangleUp";

	private const string KEY_WORD_OBSTACLE_TRIANGLE_DOWN = "TriangleDown";

	private const string KEY_WORD_OBSTACLE_POSITION = "Position";

	private const string KEY_WORD_EVENT_TIME = "Time";

	private const string KEY_WORD_EVENT_SPEED = "Speed";

	private const string KEY_WORD_EVENT_END = "End";

	private const string KEY_WORD_EVENT_STAR = "Star";

	private const string KEY_WORD_EVENT_DUST = "Dust";

	private const string KEY_WORD_EVENT_ANGLE = "Angle";

	private const string KEY_WORD_EVENT_CINE = "Cine";

	private const string KEY_WORD_EVENT_BACKGROUND = "Background";

	private const string KEY_WORD_EVENT_DAYTIME = "Daytime";

	private const string KEY_WORD_EVENT_WEATHER = "Weather";

	/// <summary>
	/// Border and NoBorder take the same four side names and differ only in the event type they
	/// produce.
	/// </summary>
	private const string KEY_WORD_BORDER = "Border";

	private const string KEY_WORD_NOBORDER = "NoBorder";

	private const string KEY_WORD_BORDER_LEFT = "Left";

	private const string KEY_WORD_BORDER_RIGHT = "Right";

	private const string KEY_WORD_BORDER_BOTH_SIDES = "BothSides";

	private const string KEY_WORD_BORDER_NONE = "None";

	private const string KEY_WORD_DAYTIME_AFTERNOON = "Afternoon";

	private const string KEY_WORD_DAYTIME_MORNING = "Morning";

	private const string KEY_WORD_DAYTIME_NOON = "Noon";

	private const string KEY_WORD_DAYTIME_TWILIGHT = "Twilight";

	private const string KEY_WORD_DAYTIME_NIGHT = "Night";

	private const string KEY_WORD_DAYTIME_SUNRISE = "Sunrise";

	private const string KEY_WORD_DAYTIME_SUNSET = "Sunset";

	private const string KEY_WORD_WEATHER_FOG = "Fog";

	private const string KEY_WORD_WEATHER_RAIN = "Rain";

	private const string KEY_WORD_WEATHER_SNOW = "Snow";

	private const string KEY_WORD_WEATHER_SUNNY = "Sunny";

	private const string KEY_WORD_WEATHER_HOT = "Hot";

	private const string KEY_WORD_WEATHER_STORM = "Storm";

	private const string KEY_WORD_WEATHER_CLOUDY = "Cloudy";

	private const string KEY_WORD_SIZE = "Size";

	private const string KEY_WORD_TUTO = "Tuto";

	private const string KEY_WORD_PRESET = "Preset";

	private const string KEY_WORD_ELEMENT = "Element";

	private const string KEY_WORD_KIT = "Kit";

	private const string KEY_WORD_BIG_ELEMENT = "BigElement";

	private const string KEY_WORD_ANIMATION = "Animation";

	private const string KEY_WORD_BORDER_SHAPE = "BorderShape";

	private const string KEY_WORD_SEQ = "seq";

	private const string KEY_WORD_SCALE = "Scale";

	private const string KEY_WORD_TILT = "Tilt";

	private const string KEY_WORD_ID = "Id";

	private const string KEY_WORD_OFFSETX = "Offsetx";

	private const string KEY_WORD_OFFSETY = "Offsety";

	private const string KEY_WORD_CURVE = "Curve";

	private const string KEY_WORD_FADE_COLOR = "FadeColor";

	private const string KEY_WORD_FADE_DURATION = "FadeDuration";

	private const string KEY_WORD_TURN_Z = "TurnZ";

	private const string KEY_WORD_TURN_X = "TurnX";

	private const string KEY_WORD_TURN_BORDER = "TurnBorder";

	private const string KEY_WORD_SHAKE = "Shake";

	private const char CHAR_KEY_VALUE_SEPARATION = ':';

	private const char CHAR_GROUP_BEGINNING = '{';

	private const char CHAR_GROUP_ENDING = '}';

	/// <summary>
	/// Events accumulate here across reads. readSEQ is the only reader that empties the list first,
	/// and the read and write methods prune invalid events and sort the list by time in place.
	/// </summary>
	private List<Event> listOfEvents = new List<Event>();

	/// <summary>
	/// Filled by readHeaderEntry, which keeps the first value seen for a key, so a later read does
	/// not replace values already present; addHeaderEntry overwrites instead.
	/// </summary>
	private Dictionary<string, string> headerData = new Dictionary<string, string>();

	/// <summary>
	/// Shared between obstacleProcessing, which sets it when a positive Size is read, and
	/// interpretSEQFile, which resets it when an obstacle block opens and checks it at the block's
	/// closing brace to give squares a default size.
	/// </summary>
	private bool sizeReaded;

	public SequenceParser()
	{
	}

	/// <summary>
	/// Returns false if the file cannot be read, or if fewer than two events remain valid after
	/// parsing; in that second case listOfEvents still holds the pruned events.
	/// </summary>
	public bool readSEQ(string fileName)
	{
		string data;
		try
		{
			data = File.ReadAllText(fileName);
		}
		catch
		{
			return false;
		}
		// Clearing only after a successful read keeps the previous events when the file cannot be
		// opened.
		listOfEvents.Clear();
		interpretSEQFile(data);
		listOfEvents.RemoveAll((Event e) => !e.validate());
		if (listOfEvents.Count <= 1)
		{
			return false;
		}
		// List.Sort is not stable, so events that share the same time may come out in any relative
		// order.
		listOfEvents.Sort((Event c1, Event c2) => c1.getTime().CompareTo(c2.getTime()));
		return true;
	}

	/// <summary>
	/// An empty buffer returns false without touching listOfEvents. Unlike readSEQ, this method
	/// appends parsed events to whatever listOfEvents already holds.
	/// </summary>
	public bool ReadSeqFromMemory(string buffer)
	{
		if (buffer == string.Empty)
		{
			return false;
		}
		interpretSEQFile(buffer);
		// Earlier contents are not cleared here, so this pruning pass and the sort also cover
		// events left from previous reads.
		listOfEvents.RemoveAll((Event e) => !e.validate());
		if (listOfEvents.Count <= 1)
		{
			return false;
		}
		listOfEvents.Sort((Event c1, Event c2) => c1.getTime().CompareTo(c2.getTime()));
		return true;
	}

	/// <summary>
	/// Same flow as readSEQ, but for the Element dialect; the list is not emptied before parsing,
	/// so new events join any already loaded.
	/// </summary>
	public bool readSEB(string fileName)
	{
		string data;
		try
		{
			data = File.ReadAllText(fileName);
		}
		catch
		{
			return false;
		}
		interpretSEBFile(data);
		listOfEvents.RemoveAll((Event e) => !e.validate());
		if (listOfEvents.Count <= 1)
		{
			return false;
		}
		listOfEvents.Sort((Event c1, Event c2) => c1.getTime().CompareTo(c2.getTime()));
		return true;
	}

	/// <summary>
	/// In-memory counterpart of readSEB, with the same empty-buffer and two-event rules as
	/// ReadSeqFromMemory.
	/// </summary>
	public bool ReadSebFromMemory(string buffer)
	{
		if (buffer == string.Empty)
		{
			return false;
		}
		interpretSEBFile(buffer);
		listOfEvents.RemoveAll((Event e) => !e.validate());
		if (listOfEvents.Count <= 1)
		{
			return false;
		}
		listOfEvents.Sort((Event c1, Event c2) => c1.getTime().CompareTo(c2.getTime()));
		return true;
	}

	/// <summary>
	/// State machine for the Element dialect. inHeader, inEvent and inElement say which block the
	/// current line belongs to. The pending flags remember a keyword whose opening brace comes on
	/// the following line. tmpEventGlobal is the scratch event that every keyword line of one event
	/// and its nested element writes into.
	/// </summary>
	private void interpretSEBFile(string data)
	{
		bool inHeader = false;
		bool inEvent = false;
		bool inElement = false;
		bool braceOnNextLine = false;
		bool headerBracePending = false;
		bool eventBracePending = false;
		bool elementBracePending = false;
		// The line that opens the header also falls through to the header branch below, where this
		// flag makes it skipped instead of read as an entry; the header's closing brace sets the
		// flag again for the next header.
		bool skipHeaderLine = true;
		Event tmpEventGlobal = new Event();
		// Splitting on both CR and LF turns each CRLF into an extra empty entry, which the length
		// check below skips.
		string[] lines = data.Split('\n', '\r');
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Length < 1)
			{
				continue;
			}
			// Header values keep their original case, so the unmodified text is saved before
			// upper-casing.
			string rawLine = lines[i];
			lines[i] = lines[i].ToUpper();
			lines[i] = skipEspaces(lines[i]);
			if (lines[i].Length > 0)
			{
				// A closing brace ends whichever block is open. All three flags are reset, so the
				// brace that closes a nested element also ends the enclosing event, and the
				// event's own closing brace then finds no open block.
				if (lines[i][0] == '}')
				{
					if (inElement)
					{
						if (tmpEventGlobal.validate())
						{
							// A copy is stored because tmpEventGlobal is cleared and reused for
							// the next event.
							listOfEvents.Add(new Event(tmpEventGlobal));
						}
						tmpEventGlobal.clear();
					}
					else if (inEvent)
					{
						if (tmpEventGlobal.validate())
						{
							listOfEvents.Add(new Event(tmpEventGlobal));
						}
						tmpEventGlobal.clear();
					}
					else if (inHeader)
					{
						skipHeaderLine = true;
					}
					inHeader = false;
					inEvent = false;
					inElement = false;
					// Any text after the brace on the same line still goes through the keyword
					// checks below.
					lines[i] = lines[i].Substring(1);
				}
				else if (lines[i][0] == '{')
				{
					// An opening brace at the start of a line is honoured only when
					// braceOnNextLine was set by a nested-block keyword written without its brace;
					// otherwise the whole line is skipped.
					if (braceOnNextLine)
					{
						braceOnNextLine = false;
						if (headerBracePending)
						{
							headerBracePending = false;
							inHeader = true;
						}
						else if (eventBracePending)
						{
							eventBracePending = false;
							inEvent = true;
						}
						else if (elementBracePending)
						{
							elementBracePending = false;
							inElement = true;
						}
					}
					else
					{
						continue;
					}
					lines[i] = lines[i].Substring(1);
				}
			}
			// A line starting with HEADER followed by a colon enters the header state; without the
			// colon the line is skipped.
			if (stringIs(lines[i], KEY_WORD_HEADER.ToUpper()))
			{
				lines[i] = lines[i].Substring(KEY_WORD_HEADER.Length);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != ':')
				{
					continue;
				}
				lines[i] = lines[i].Substring(0);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != '{')
				{
					inHeader = true;
				}
				else
				{
					headerBracePending = true;
					continue;
				}
			}
			else if (stringIs(lines[i], KEY_WORD_EVENT.ToUpper()))
			{
				// EVENT with a colon likewise enters the event state. The rest of the line, still
				// starting with the colon, then passes through the event branch below, where it
				// matches no keyword.
				lines[i] = lines[i].Substring(KEY_WORD_EVENT.Length);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != ':')
				{
					continue;
				}
				lines[i] = lines[i].Substring(0);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != '{')
				{
					inEvent = true;
				}
				else
				{
					eventBracePending = true;
					continue;
				}
			}
			// Inside an element, every line retags the scratch event as ELEMENT, so an element
			// block overrides any type set earlier in the event.
			if (inElement)
			{
				tmpEventGlobal.setType(EventType.ELEMENT);
				Event processedEvent = elementProcessing(lines[i], tmpEventGlobal);
				// A null result means the line was rejected; values already applied stay on the
				// scratch event.
				if (processedEvent == null)
				{
					continue;
				}
				tmpEventGlobal = processedEvent;
			}
			else if (inHeader)
			{
				if (!skipHeaderLine)
				{
					readHeaderEntry(rawLine);
				}
				else
				{
					skipHeaderLine = false;
				}
			}
			else if (inEvent)
			{
				lines[i] = skipEspaces(lines[i]);
				// An Element keyword opens the nested block when a brace follows on the same line;
				// otherwise it arms the pending flags, so that a lone brace on the next line opens
				// the block.
				if (stringIs(lines[i], KEY_WORD_ELEMENT.ToUpper()))
				{
					lines[i] = lines[i].Substring(KEY_WORD_ELEMENT.Length);
					lines[i] = skipEspaces(lines[i]);
					if (lines[i][0] != ':')
					{
						continue;
					}
					lines[i] = lines[i].Substring(1);
					lines[i] = skipEspaces(lines[i]);
					if (lines[i].Length > 0 && lines[i][0] == '{')
					{
						inElement = true;
					}
					else
					{
						elementBracePending = true;
						braceOnNextLine = true;
						continue;
					}
				}
				else
				{
					Event tmpEvent = eventsProcessingSEB(lines[i], tmpEventGlobal);
					if (tmpEvent == null)
					{
						continue;
					}
					tmpEventGlobal = tmpEvent;
				}
			}
		}
	}

	/// <summary>
	/// Applies one upper-cased line of an Element-dialect event to currentEvent and returns it, or
	/// returns null to reject the line. Time and Position only set fields; every other keyword also
	/// sets the type, so the last one read decides the type, while fields set earlier remain.
	/// </summary>
	private Event eventsProcessingSEB(string line, Event currentEvent)
	{
		if (stringIs(line, KEY_WORD_EVENT_TIME.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_TIME.Length);
			float time = isColonAndAttribute(line);
			if (time >= 0f)
			{
				// Convert.ToInt64 rounds to the nearest whole number with ties to even, so 1500.5
				// becomes 1500 and 1501.5 becomes 1502.
				currentEvent.setTime(System.Convert.ToInt64(time));
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_KIT.ToUpper()))
		{
			line = line.Substring(KEY_WORD_KIT.Length);
			// The value must follow the colon. A number is tried first; failing that, the first
			// character after the colon is read as a letter, A giving 1 through Z giving 26. For
			// KIT:C, int parsing fails and 'c' - 97 + 1 gives 3.
			if (line.Length > 1 && line[0] == ':')
			{
				int kit;
				if (!int.TryParse(line.Substring(1), out kit))
				{
					char letter = char.ToLower(line[1]);
					if (letter >= 'a' && letter <= 'z')
					{
						kit = letter - 97 + 1;
					}
					else
					{
						return null;
					}
				}
				currentEvent.setKit(kit);
				currentEvent.setType(EventType.KIT);
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_BIG_ELEMENT.ToUpper()))
		{
			line = line.Substring(KEY_WORD_BIG_ELEMENT.Length);
			// A missing or negative value stores 0, which writeToFile writes back as the bare
			// keyword with no colon.
			float bigElement = isColonAndAttribute(line);
			if (bigElement >= 0f)
			{
				currentEvent.setBigElement(bigElement);
			}
			else
			{
				currentEvent.setBigElement(0f);
			}
			currentEvent.setType(EventType.BIG_ELEMENT);
		}
		else if (stringIs(line, KEY_WORD_TILT.ToUpper()))
		{
			line = line.Substring(KEY_WORD_TILT.Length);
			// Tilt and Curve store the parsed value as is, including -1 when the colon or number
			// is missing.
			currentEvent.setTilt(isColonAndAttribute(line));
			currentEvent.setType(EventType.TILT);
		}
		else if (stringIs(line, KEY_WORD_CURVE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_CURVE.Length);
			currentEvent.setCurve(isColonAndAttribute(line));
			currentEvent.setType(EventType.CURVE);
		}
		else if (stringIs(line, KEY_WORD_ANIMATION.ToUpper()))
		{
			line = line.Substring(KEY_WORD_ANIMATION.Length);
			float animation = isColonAndAttribute(line);
			if (animation >= 0f)
			{
				// The value is rounded to an integer. A missing or negative value stores 0, and
				// the event is still tagged ANIMATION.
				currentEvent.setAnimation(UnityEngine.Mathf.RoundToInt(animation));
				currentEvent.setType(EventType.ANIMATION);
			}
			else
			{
				currentEvent.setAnimation(0f);
				currentEvent.setType(EventType.ANIMATION);
			}
		}
		else if (stringIs(line, KEY_WORD_PRESET.ToUpper()))
		{
			line = line.Substring(KEY_WORD_PRESET.Length);
			float preset = isColonAndAttribute(line);
			if (preset >= 0f)
			{
				// Preset stores its number as the event ID, which writeToFile writes back after
				// the Preset keyword.
				currentEvent.setID(UnityEngine.Mathf.RoundToInt(preset));
				currentEvent.setType(EventType.PRESET);
			}
			else
			{
				currentEvent.setID(0);
				currentEvent.setType(EventType.PRESET);
			}
		}
		else if (stringIs(line, KEY_WORD_OBSTACLE_POSITION.ToUpper()))
		{
			line = line.Substring(KEY_WORD_OBSTACLE_POSITION.Length);
			float position = isColonAndAttribute(line);
			// A negative or missing position rejects the line and leaves the previous zone in
			// place.
			if (position >= 0f)
			{
				currentEvent.setZone(position);
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_FADE_COLOR.ToUpper()))
		{
			line = line.Substring(KEY_WORD_FADE_COLOR.Length);
			// The cast truncates toward zero, so 2.9 becomes 2 and a missing value becomes -1.
			currentEvent.setFadeColor((int)isColonAndAttribute(line));
			currentEvent.setType(EventType.FADE);
		}
		else if (stringIs(line, KEY_WORD_FADE_DURATION.ToUpper()))
		{
			line = line.Substring(KEY_WORD_FADE_DURATION.Length);
			// FadeColor and FadeDuration both tag the event FADE, so the two lines combine in one
			// event; the three Turn keys below do the same for TURN.
			currentEvent.setFadeDuration(isColonAndAttribute(line));
			currentEvent.setType(EventType.FADE);
		}
		else if (stringIs(line, KEY_WORD_TURN_Z.ToUpper()))
		{
			line = line.Substring(KEY_WORD_TURN_Z.Length);
			currentEvent.setZTurn((int)isColonAndAttribute(line));
			currentEvent.setType(EventType.TURN);
		}
		else if (stringIs(line, KEY_WORD_TURN_X.ToUpper()))
		{
			line = line.Substring(KEY_WORD_TURN_X.Length);
			currentEvent.setXTurn(isColonAndAttribute(line));
			currentEvent.setType(EventType.TURN);
		}
		else if (stringIs(line, KEY_WORD_TURN_BORDER.ToUpper()))
		{
			line = line.Substring(KEY_WORD_TURN_BORDER.Length);
			currentEvent.setBorderTurn(isColonAndAttribute(line));
			currentEvent.setType(EventType.TURN);
		}
		return currentEvent;
	}

	/// <summary>
	/// Applies one upper-cased line inside an Element block to currentEvent, whose type the caller
	/// has already set to ELEMENT; returns null to reject the line.
	/// </summary>
	private Event elementProcessing(string line, Event currentEvent)
	{
		if (stringIs(line, KEY_WORD_SCALE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_SCALE.Length);
			// Nothing skips spaces after the colon, so SCALE: 2 yields empty text and the line is
			// ignored, while SCALE:2 stores 2.
			if (line[0] != ':')
			{
				return null;
			}
			line = line.Substring(1);
			string scaleText = string.Empty;
			for (int i = 0; i < line.Length && line[i] != ' '; i++)
			{
				scaleText += line[i];
			}
			// Only the characters up to the first space are parsed. Text that does not parse makes
			// the line ignored.
			float scale;
			if (!float.TryParse(scaleText, out scale))
			{
				return null;
			}
			currentEvent.setScale(scale);
		}
		if (stringIs(line, KEY_WORD_OBSTACLE_TYPE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_OBSTACLE_TYPE.Length);
			if (line[0] != ':')
			{
				return null;
			}
			line = line.Substring(1);
			string shapeName = string.Empty;
			ObstacleType obstacleType = ObstacleType.NO_OBSTACLE;
			// The shape name runs from just after the colon up to the first space and is compared
			// with the upper-cased names; anything else, including a space right after the colon,
			// gives NO_OBSTACLE.
			for (int j = 0; j < line.Length && line[j] != ' '; j++)
			{
				shapeName += line[j];
			}
			if (shapeName == KEY_WORD_OBSTACLE_SQUARE.ToUpper())
			{
				obstacleType = ObstacleType.SQUARE;
			}
			else if (shapeName == KEY_WORD_OBSTACLE_CIRCLE.ToUpper())
			{
				obstacleType = ObstacleType.CIRCLE;
			}
			else if (shapeName == KEY_WORD_OBSTACLE_TRIANGLE_UP.ToUpper())
			{
				obstacleType = ObstacleType.TRIANGLE_UP;
			}
			else if (shapeName == KEY_WORD_OBSTACLE_TRIANGLE_DOWN.ToUpper())
			{
				obstacleType = ObstacleType.TRIANGLE_DOWN;
			}
			else
			{
				obstacleType = ObstacleType.NO_OBSTACLE;
			}
			currentEvent.setObstacleType(obstacleType);
		}
		else if (stringIs(line, KEY_WORD_OBSTACLE_POSITION.ToUpper()))
		{
			line = line.Substring(KEY_WORD_OBSTACLE_POSITION.Length);
			float position = isColonAndAttribute(line);
			if (position >= 0f)
			{
				currentEvent.setZone(position);
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_ID.ToUpper()))
		{
			line = line.Substring(KEY_WORD_ID.Length);
			float id = isColonAndAttribute(line);
			if (id >= 0f)
			{
				// IDs are rounded to the nearest integer; a negative or missing ID rejects the
				// line.
				currentEvent.setID(UnityEngine.Mathf.RoundToInt(id));
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_OFFSETX.ToUpper()))
		{
			line = line.Substring(KEY_WORD_OFFSETX.Length);
			// Offsets accept any parsed value, including -1 when the value is missing.
			currentEvent.setOffsetX(isColonAndAttribute(line));
		}
		else if (stringIs(line, KEY_WORD_OFFSETY.ToUpper()))
		{
			line = line.Substring(KEY_WORD_OFFSETY.Length);
			currentEvent.setOffsetY(isColonAndAttribute(line));
		}
		return currentEvent;
	}

	/// <summary>
	/// Same state machine as interpretSEBFile, with Obstacle blocks in place of Element blocks and
	/// one extra rule: a square obstacle without a valid Size gets size 2 when its block closes.
	/// </summary>
	private void interpretSEQFile(string data)
	{
		bool inHeader = false;
		bool inEvent = false;
		bool inObstacle = false;
		bool braceOnNextLine = false;
		bool headerBracePending = false;
		bool eventBracePending = false;
		bool obstacleBracePending = false;
		bool skipHeaderLine = true;
		Event tmpEventGlobal = new Event();
		string[] lines = data.Split('\n', '\r');
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Length < 1)
			{
				continue;
			}
			string rawLine = lines[i];
			lines[i] = lines[i].ToUpper();
			lines[i] = skipEspaces(lines[i]);
			if (lines[i].Length > 0)
			{
				if (lines[i][0] == '}')
				{
					if (inObstacle)
					{
						// A square obstacle whose block gave no usable Size is stored with size 2.
						// sizeReaded is set back to false when an obstacle block opens.
						if (tmpEventGlobal.getObstacleType() == ObstacleType.SQUARE && !sizeReaded)
						{
							tmpEventGlobal.setSize(2);
						}
						if (tmpEventGlobal.validate())
						{
							listOfEvents.Add(new Event(tmpEventGlobal));
						}
						tmpEventGlobal.clear();
					}
					else if (inEvent)
					{
						if (tmpEventGlobal.validate())
						{
							listOfEvents.Add(new Event(tmpEventGlobal));
						}
						tmpEventGlobal.clear();
					}
					else if (inHeader)
					{
						skipHeaderLine = true;
					}
					inHeader = false;
					inEvent = false;
					inObstacle = false;
					lines[i] = lines[i].Substring(1);
				}
				else if (lines[i][0] == '{')
				{
					if (braceOnNextLine)
					{
						braceOnNextLine = false;
						if (headerBracePending)
						{
							headerBracePending = false;
							inHeader = true;
						}
						else if (eventBracePending)
						{
							eventBracePending = false;
							inEvent = true;
						}
						else if (obstacleBracePending)
						{
							obstacleBracePending = false;
							inObstacle = true;
							// sizeReaded is reset here and also when the block opens on the
							// keyword line, so the square default depends only on this block's own
							// Size lines.
							sizeReaded = false;
						}
					}
					else
					{
						continue;
					}
					lines[i] = lines[i].Substring(1);
				}
			}
			if (stringIs(lines[i], KEY_WORD_HEADER.ToUpper()))
			{
				lines[i] = lines[i].Substring(KEY_WORD_HEADER.Length);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != ':')
				{
					continue;
				}
				lines[i] = lines[i].Substring(0);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != '{')
				{
					inHeader = true;
				}
				else
				{
					headerBracePending = true;
					continue;
				}
			}
			else if (stringIs(lines[i], KEY_WORD_EVENT.ToUpper()))
			{
				lines[i] = lines[i].Substring(KEY_WORD_EVENT.Length);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != ':')
				{
					continue;
				}
				lines[i] = lines[i].Substring(0);
				lines[i] = skipEspaces(lines[i]);
				if (lines[i][0] != '{')
				{
					inEvent = true;
				}
				else
				{
					eventBracePending = true;
					continue;
				}
			}
			if (inObstacle)
			{
				// Time and other fields set earlier in the event are not cleared when the obstacle
				// block opens, so they end up in the stored obstacle event.
				tmpEventGlobal.setType(EventType.OBSTACLE);
				Event processedEvent = obstacleProcessing(lines[i], tmpEventGlobal);
				if (processedEvent == null)
				{
					continue;
				}
				tmpEventGlobal = processedEvent;
			}
			else if (inHeader)
			{
				if (!skipHeaderLine)
				{
					readHeaderEntry(rawLine);
				}
				else
				{
					skipHeaderLine = false;
				}
			}
			else if (inEvent)
			{
				lines[i] = skipEspaces(lines[i]);
				if (stringIs(lines[i], KEY_WORD_OBSTACLE.ToUpper()))
				{
					lines[i] = lines[i].Substring(KEY_WORD_OBSTACLE.Length);
					lines[i] = skipEspaces(lines[i]);
					if (lines[i][0] != ':')
					{
						continue;
					}
					lines[i] = lines[i].Substring(1);
					lines[i] = skipEspaces(lines[i]);
					if (lines[i].Length > 0 && lines[i][0] == '{')
					{
						inObstacle = true;
						sizeReaded = false;
					}
					else
					{
						obstacleBracePending = true;
						braceOnNextLine = true;
						continue;
					}
				}
				else
				{
					Event tmpEvent = eventsProcessingSEQ(lines[i], tmpEventGlobal);
					if (tmpEvent == null)
					{
						continue;
					}
					tmpEventGlobal = tmpEvent;
				}
			}
		}
	}

	/// <summary>
	/// Applies one upper-cased line inside an Obstacle block. Like the other line handlers, it
	/// changes currentEvent in place and returns it, or returns null to reject the line.
	/// </summary>
	private Event obstacleProcessing(string line, Event currentEvent)
	{
		if (stringIs(line, KEY_WORD_OBSTACLE_TYPE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_OBSTACLE_TYPE.Length);
			if (line[0] != ':')
			{
				return null;
			}
			line = line.Substring(1);
			string shapeName = string.Empty;
			ObstacleType obstacleType = ObstacleType.NO_OBSTACLE;
			for (int i = 0; i < line.Length && line[i] != ' '; i++)
			{
				shapeName += line[i];
			}
			if (shapeName == KEY_WORD_OBSTACLE_SQUARE.ToUpper())
			{
				obstacleType = ObstacleType.SQUARE;
			}
			else if (shapeName == KEY_WORD_OBSTACLE_CIRCLE.ToUpper())
			{
				obstacleType = ObstacleType.CIRCLE;
			}
			else if (shapeName == KEY_WORD_OBSTACLE_TRIANGLE_UP.ToUpper())
			{
				obstacleType = ObstacleType.TRIANGLE_UP;
			}
			else if (shapeName == KEY_WORD_OBSTACLE_TRIANGLE_DOWN.ToUpper())
			{
				obstacleType = ObstacleType.TRIANGLE_DOWN;
			}
			else
			{
				obstacleType = ObstacleType.NO_OBSTACLE;
			}
			currentEvent.setObstacleType(obstacleType);
		}
		else if (stringIs(line, KEY_WORD_OBSTACLE_POSITION.ToUpper()))
		{
			line = line.Substring(KEY_WORD_OBSTACLE_POSITION.Length);
			float position = isColonAndAttribute(line);
			if (position >= 0f)
			{
				currentEvent.setZone(position);
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_SIZE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_SIZE.Length);
			float size = isColonAndAttribute(line);
			// Size must be positive. Convert.ToInt32 rounds ties to even, so 2.5 gives 2 and 3.5
			// gives 4; only an accepted size sets sizeReaded.
			if (size > 0f)
			{
				currentEvent.setSize(System.Convert.ToInt32(size));
				sizeReaded = true;
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_ID.ToUpper()))
		{
			line = line.Substring(KEY_WORD_ID.Length);
			float id = isColonAndAttribute(line);
			if (id >= 0f)
			{
				currentEvent.setID(UnityEngine.Mathf.RoundToInt(id));
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_EVENT_SPEED.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_SPEED.Length);
			float speed = isColonAndAttribute(line);
			if (speed >= 0f)
			{
				// Obstacle speed is rounded to an integer, unlike the SPEED event, which keeps the
				// float.
				currentEvent.setSpeed(UnityEngine.Mathf.RoundToInt(speed));
			}
			else
			{
				return null;
			}
		}
		return currentEvent;
	}

	/// <summary>
	/// Parses one original-case header line of the form key:value, where key and value may each be
	/// wrapped in double quotes. For a line written by writeToFile as a tab, "Title", a colon and
	/// "My Song", the tab is skipped, the key is Title and the value is My Song.
	/// </summary>
	private void readHeaderEntry(string str)
	{
		str = skipEspaces(str);
		if (str.Length == 0)
		{
			return;
		}
		string key = string.Empty;
		int index;
		// An unquoted key runs up to the first colon and keeps any spaces before it. A quoted key
		// ends at the next quote, and the colon must come right after that quote.
		if (str[0] != '"')
		{
			index = 0;
			while (index < str.Length && str[index] != ':')
			{
				key += str[index];
				index++;
			}
			str = str.Substring(index);
		}
		else
		{
			str = str.Substring(1);
			index = 0;
			while (index < str.Length && str[index] != '"')
			{
				key += str[index];
				index++;
			}
			str = str.Substring(System.Math.Min(index + 1, str.Length));
		}
		if (str.Length == 0 || str[0] != ':')
		{
			return;
		}
		str = str.Substring(1);
		// The first value for a key wins; later duplicates are ignored.
		if (headerData.ContainsKey(key))
		{
			return;
		}
		str = skipEspaces(str);
		string value = string.Empty;
		// An unquoted value is the whole rest of the line, trailing spaces included. A quoted
		// value ends at the next quote, or at the end of the line if there is none.
		if (str.Length == 0 || str[0] != '"')
		{
			index = 0;
			for (; index < str.Length; index++)
			{
				value += str[index];
			}
		}
		else
		{
			str = str.Substring(1);
			index = 0;
			while (index < str.Length && str[index] != '"')
			{
				value += str[index];
				index++;
			}
		}
		headerData.Add(key, value);
	}

	/// <summary>
	/// Applies one upper-cased line of an Obstacle-dialect event to currentEvent and returns it, or
	/// returns null to reject the line. Keywords are tested in order by prefix, and every matched
	/// keyword except Time, Id and Scale also sets the event type.
	/// </summary>
	private Event eventsProcessingSEQ(string line, Event currentEvent)
	{
		if (stringIs(line, KEY_WORD_EVENT_TIME.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_TIME.Length);
			float time = isColonAndAttribute(line);
			if (time >= 0f)
			{
				currentEvent.setTime(System.Convert.ToInt64(time));
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_EVENT_SPEED.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_SPEED.Length);
			// Speed and Angle keep the parsed float, so a missing value stores -1.
			currentEvent.setSpeed(isColonAndAttribute(line));
			currentEvent.setType(EventType.SPEED);
		}
		else if (stringIs(line, KEY_WORD_EVENT_ANGLE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_ANGLE.Length);
			currentEvent.setAngle(isColonAndAttribute(line));
			currentEvent.setType(EventType.ANGLE);
		}
		else if (stringIs(line, KEY_WORD_EVENT_END.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_END.Length);
			// End takes no value; anything after the keyword is ignored.
			currentEvent.setType(EventType.END);
		}
		else if (stringIs(line, KEY_WORD_EVENT_STAR.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_STAR.Length);
			float starZone = isColonAndAttribute(line);
			if (starZone >= 0f)
			{
				currentEvent.setZone(starZone);
				currentEvent.setType(EventType.STAR);
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_EVENT_DUST.ToUpper()))
		{
			line = line.Substring(KEY_WORD_EVENT_DUST.Length);
			float dustZone = isColonAndAttribute(line);
			if (dustZone >= 0f)
			{
				currentEvent.setZone(dustZone);
				currentEvent.setType(EventType.DUST);
			}
			else
			{
				return null;
			}
		}
		else if (stringIs(line, KEY_WORD_BORDER.ToUpper()))
		{
			line = line.Substring(KEY_WORD_BORDER.Length);
			if (line[0] != ':')
			{
				return null;
			}
			line = line.Substring(1);
			string borderName = string.Empty;
			// The side name is the entire rest of the line, so BORDER:LEFT gives LEFT, while a
			// space after the colon or any trailing text fails to match and rejects the line.
			for (int i = 0; i < line.Length; i++)
			{
				borderName += line[i];
			}
			if (borderName == KEY_WORD_BORDER_LEFT.ToUpper())
			{
				currentEvent.setBorderType(BorderType.LEFT);
			}
			else if (borderName == KEY_WORD_BORDER_BOTH_SIDES.ToUpper())
			{
				currentEvent.setBorderType(BorderType.BOTH_SIDES);
			}
			else if (borderName == KEY_WORD_BORDER_RIGHT.ToUpper())
			{
				currentEvent.setBorderType(BorderType.RIGHT);
			}
			else if (borderName == KEY_WORD_BORDER_NONE.ToUpper())
			{
				currentEvent.setBorderType(BorderType.NONE);
			}
			else
			{
				return null;
			}
			currentEvent.setType(EventType.BORDER);
		}
		else if (stringIs(line, KEY_WORD_NOBORDER.ToUpper()))
		{
			line = line.Substring(KEY_WORD_NOBORDER.Length);
			if (line[0] != ':')
			{
				return null;
			}
			line = line.Substring(1);
			string noBorderName = string.Empty;
			for (int j = 0; j < line.Length; j++)
			{
				noBorderName += line[j];
			}
			if (noBorderName == KEY_WORD_BORDER_LEFT.ToUpper())
			{
				currentEvent.setBorderType(BorderType.LEFT);
			}
			else if (noBorderName == KEY_WORD_BORDER_BOTH_SIDES.ToUpper())
			{
				currentEvent.setBorderType(BorderType.BOTH_SIDES);
			}
			else if (noBorderName == KEY_WORD_BORDER_RIGHT.ToUpper())
			{
				currentEvent.setBorderType(BorderType.RIGHT);
			}
			else if (noBorderName == KEY_WORD_BORDER_NONE.ToUpper())
			{
				currentEvent.setBorderType(BorderType.NONE);
			}
			else
			{
				return null;
			}
			currentEvent.setType(EventType.NO_BORDER);
		}
		else if (stringIs(line, KEY_WORD_SHAKE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_SHAKE.Length);
			float shake = isColonAndAttribute(line);
			// Only a value of exactly 1 starts shaking; 0, any other number and a missing value
			// all store false, which matches the 1 or 0 that writeToFile writes.
			currentEvent.setStartShake(shake == 1f);
			currentEvent.setType(EventType.SHAKE);
		}
		else if (stringIs(line, KEY_WORD_TUTO.ToUpper()))
		{
			line = line.Substring(KEY_WORD_TUTO.Length);
			// The value is truncated and stored as the ID; a missing value stores -1.
			currentEvent.setID((int)isColonAndAttribute(line));
			currentEvent.setType(EventType.TUTO);
		}
		else if (stringIs(line, KEY_WORD_ID.ToUpper()))
		{
			line = line.Substring(KEY_WORD_ID.Length);
			currentEvent.setID((int)isColonAndAttribute(line));
		}
		else if (stringIs(line, KEY_WORD_SCALE.ToUpper()))
		{
			line = line.Substring(KEY_WORD_SCALE.Length);
			// Scale is truncated to a whole number here, so 1.5 becomes 1, while the Element
			// reader keeps fractions.
			currentEvent.setScale((int)isColonAndAttribute(line));
		}
		return currentEvent;
	}

	/// <summary>
	/// Removes leading spaces and tabs only; trailing whitespace and all other characters stay.
	/// </summary>
	public static string skipEspaces(string str)
	{
		if (str.Length == 0)
		{
			return str;
		}
		while (str.Length > 0 && (str[0] == ' ' || str[0] == '\t'))
		{
			str = str.Substring(1);
		}
		return str;
	}

	/// <summary>
	/// Ordinal, case-sensitive prefix test: stringIs("TIMEX:5", "TIME") is true, which is why
	/// callers upper-case both sides, and why a keyword also matches any longer word that begins
	/// with it.
	/// </summary>
	public static bool stringIs(string str, string constString)
	{
		if (str.Length < constString.Length)
		{
			return false;
		}
		for (int i = 0; i < constString.Length; i++)
		{
			if (str[i] != constString[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// This returns -1 when the colon is missing, so callers that test "&gt;= 0" treat a written
	/// negative value the same as an absent one. Only the text up to the first space is parsed, in
	/// the current culture; an empty value or one that does not parse also gives -1.
	/// </summary>
	private static float isColonAndAttribute(string str)
	{
		if (str.Length == 0)
		{
			return -1f;
		}
		str = skipEspaces(str);
		if (str[0] != ':')
		{
			return -1f;
		}
		str = str.Substring(1);
		str = skipEspaces(str);
		string valueText = string.Empty;
		for (int i = 0; i < str.Length && str[i] != ' '; i++)
		{
			valueText += str[i];
		}
		float value;
		return float.TryParse(valueText, out value) ? value : -1f;
	}

	/// <summary>
	/// Writes the header and events in the keyword syntax the readers use. Returns false if Title,
	/// Artist or Author is missing, or if any write step throws. It also changes state: a missing
	/// Version header is added to headerData, and listOfEvents is pruned and sorted in place.
	/// </summary>
	public bool writeToFile(string file)
	{
		bool hasTitle = false;
		bool hasArtist = false;
		bool hasAuthor = false;
		bool hasVersion = false;
		foreach (KeyValuePair<string, string> headerEntry in headerData)
		{
			if (headerEntry.Key.ToUpper() == KEY_WORD_HEADER_VERSION.ToUpper())
			{
				hasVersion = true;
			}
			if (headerEntry.Key.ToUpper() == KEY_WORD_HEADER_TITLE.ToUpper())
			{
				hasTitle = true;
			}
			if (headerEntry.Key.ToUpper() == KEY_WORD_HEADER_ARTIST.ToUpper())
			{
				hasArtist = true;
			}
			if (headerEntry.Key.ToUpper() == KEY_WORD_HEADER_AUTHOR.ToUpper())
			{
				hasAuthor = true;
			}
			if (hasTitle && hasVersion && hasArtist && hasAuthor)
			{
				break;
			}
		}
		if (!hasTitle || !hasArtist || !hasAuthor)
		{
			return false;
		}
		if (!hasVersion)
		{
			headerData.Add(KEY_WORD_HEADER_VERSION, PARSER_VERSION);
		}
		listOfEvents.RemoveAll((Event e) => !e.validate());
		listOfEvents.Sort((Event c1, Event c2) => c1.getTime().CompareTo(c2.getTime()));
		// These maps turn enum values back into keywords. An enum value absent from a map makes
		// the indexer throw, and the catch below turns that into a false return, leaving the lines
		// written so far in the file.
		Dictionary<ObstacleType, string> obstacleNames = new Dictionary<ObstacleType, string>
		{
			{
				ObstacleType.CIRCLE,
				KEY_WORD_OBSTACLE_CIRCLE
			},
			{
				ObstacleType.SQUARE,
				KEY_WORD_OBSTACLE_SQUARE
			},
			{
				ObstacleType.TRIANGLE_DOWN,
				KEY_WORD_OBSTACLE_TRIANGLE_DOWN
			},
			{
				ObstacleType.TRIANGLE_UP,
				KEY_WORD_OBSTACLE_TRIANGLE_UP
			}
		};
		Dictionary<Weather, string> weatherNames = new Dictionary<Weather, string>
		{
			{
				Weather.FOG,
				KEY_WORD_WEATHER_FOG
			},
			{
				Weather.RAIN,
				KEY_WORD_WEATHER_RAIN
			},
			{
				Weather.SNOW,
				KEY_WORD_WEATHER_SNOW
			},
			{
				Weather.SUNNY,
				KEY_WORD_WEATHER_SUNNY
			},
			{
				Weather.STORM,
				KEY_WORD_WEATHER_STORM
			},
			{
				Weather.CLOUDY,
				KEY_WORD_WEATHER_CLOUDY
			},
			{
				Weather.HOT,
				KEY_WORD_WEATHER_HOT
			}
		};
		Dictionary<DayTime, string> dayTimeNames = new Dictionary<DayTime, string>
		{
			{
				DayTime.AFTERNOON,
				KEY_WORD_DAYTIME_AFTERNOON
			},
			{
				DayTime.MORNING,
				KEY_WORD_DAYTIME_MORNING
			},
			{
				DayTime.NOON,
				KEY_WORD_DAYTIME_NOON
			},
			{
				DayTime.TWILIGHT,
				KEY_WORD_DAYTIME_TWILIGHT
			},
			{
				DayTime.NIGHT,
				KEY_WORD_DAYTIME_NIGHT
			},
			{
				DayTime.SUNRISE,
				KEY_WORD_DAYTIME_SUNRISE
			},
			{
				DayTime.SUNSET,
				KEY_WORD_DAYTIME_SUNSET
			}
		};
		Dictionary<BorderType, string> borderNames = new Dictionary<BorderType, string>
		{
			{
				BorderType.LEFT,
				KEY_WORD_BORDER_LEFT
			},
			{
				BorderType.RIGHT,
				KEY_WORD_BORDER_RIGHT
			},
			{
				BorderType.BOTH_SIDES,
				KEY_WORD_BORDER_BOTH_SIDES
			},
			{
				BorderType.NONE,
				KEY_WORD_BORDER_NONE
			}
		};
		try
		{
			using TextWriter textWriter = new StreamWriter(file);
			// Header entries are written with quoted keys and values, the form readHeaderEntry
			// reads back.
			textWriter.WriteLine(KEY_WORD_HEADER + ':' + '{');
			foreach (KeyValuePair<string, string> headerEntry in headerData)
			{
				textWriter.WriteLine("\t\"" + headerEntry.Key + "\"" + ':' + "\"" + headerEntry.Value + "\"");
			}
			textWriter.WriteLine('}');
			foreach (Event sequenceEvent in listOfEvents)
			{
				// Dust events are held back here and written after every other event by the second
				// loop.
				if (!sequenceEvent.validate() || sequenceEvent.getType() == EventType.DUST)
				{
					System.Console.WriteLine("Warning : trying to write a non-valid event");
					continue;
				}
				textWriter.WriteLine(KEY_WORD_EVENT + ':' + '{');
				// Every event block starts with its time. Numbers are formatted with the current
				// culture, the same rules the readers parse with.
				textWriter.WriteLine("\t" + KEY_WORD_EVENT_TIME + ':' + sequenceEvent.getTime());
				switch (sequenceEvent.getType())
				{
				case EventType.END:
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_END);
					break;
				case EventType.STAR:
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_STAR + ':' + sequenceEvent.getZone());
					textWriter.WriteLine("\t" + KEY_WORD_SCALE + ':' + sequenceEvent.getScale());
					textWriter.WriteLine("\t" + KEY_WORD_ID + ':' + sequenceEvent.getID());
					break;
				// Obstacle and Element events are written as nested blocks, each closed with its
				// own brace before the event's closing brace.
				case EventType.OBSTACLE:
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE + ':' + '{');
					textWriter.WriteLine("\t\t" + KEY_WORD_OBSTACLE_TYPE + ':' + obstacleNames[sequenceEvent.getObstacleType()]);
					textWriter.WriteLine("\t\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					textWriter.WriteLine("\t\t" + KEY_WORD_SIZE + ':' + sequenceEvent.getSize());
					textWriter.WriteLine("\t\t" + KEY_WORD_ID + ':' + sequenceEvent.getID());
					textWriter.WriteLine("\t}");
					break;
				case EventType.SPEED:
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_SPEED + ':' + sequenceEvent.getSpeed());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.SHAKE:
					textWriter.WriteLine("\t" + KEY_WORD_SHAKE + ':' + (sequenceEvent.isStartShake() ? "1" : "0"));
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.BORDER:
					textWriter.WriteLine("\t" + KEY_WORD_BORDER + ':' + borderNames[sequenceEvent.getBorderType()]);
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.NO_BORDER:
					textWriter.WriteLine("\t" + KEY_WORD_NOBORDER + ':' + borderNames[sequenceEvent.getBorderType()]);
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.ANGLE:
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_ANGLE + ':' + sequenceEvent.getAngle());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.TILT:
					textWriter.WriteLine("\t" + KEY_WORD_TILT + ':' + sequenceEvent.getTilt());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.CURVE:
					textWriter.WriteLine("\t" + KEY_WORD_CURVE + ':' + sequenceEvent.getCurve());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.DAYTIME:
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_DAYTIME + ':' + dayTimeNames[sequenceEvent.getDayTime()]);
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.WEATHER:
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_WEATHER + ':' + weatherNames[sequenceEvent.getWeather()]);
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.ANIMATION:
					textWriter.WriteLine("\t" + KEY_WORD_ANIMATION + ':' + sequenceEvent.getAnimation());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.BIG_ELEMENT:
					// A BigElement of 0 or less is written as the bare keyword, which reads back
					// as 0.
					textWriter.WriteLine("\t" + KEY_WORD_BIG_ELEMENT + ((sequenceEvent.getBigElement() > 0f) ? (string.Empty + ':' + sequenceEvent.getBigElement()) : string.Empty));
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.ELEMENT:
					textWriter.WriteLine("\t" + KEY_WORD_ELEMENT + ':' + '{');
					textWriter.WriteLine("\t\t" + KEY_WORD_OBSTACLE_TYPE + ':' + obstacleNames[sequenceEvent.getObstacleType()]);
					textWriter.WriteLine("\t\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					textWriter.WriteLine("\t\t" + KEY_WORD_SCALE + ':' + sequenceEvent.getScale());
					textWriter.WriteLine("\t\t" + KEY_WORD_ID + ':' + sequenceEvent.getID());
					textWriter.WriteLine("\t\t" + KEY_WORD_OFFSETX + ':' + sequenceEvent.getOffsetX());
					textWriter.WriteLine("\t\t" + KEY_WORD_OFFSETY + ':' + sequenceEvent.getOffsetY());
					textWriter.WriteLine("\t}");
					break;
				case EventType.KIT:
					textWriter.WriteLine("\t" + KEY_WORD_KIT + ':' + sequenceEvent.getKit());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.FADE:
					textWriter.WriteLine("\t" + KEY_WORD_FADE_COLOR + ':' + sequenceEvent.getFadeColor());
					textWriter.WriteLine("\t" + KEY_WORD_FADE_DURATION + ':' + sequenceEvent.getFadeDuration());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.TURN:
					textWriter.WriteLine("\t" + KEY_WORD_TURN_Z + ':' + sequenceEvent.getZTurn());
					textWriter.WriteLine("\t" + KEY_WORD_TURN_X + ':' + sequenceEvent.getXTurn());
					textWriter.WriteLine("\t" + KEY_WORD_TURN_BORDER + ':' + sequenceEvent.getBorderTurn());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.TUTO:
					textWriter.WriteLine("\t" + KEY_WORD_TUTO + ':' + sequenceEvent.getID());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				case EventType.PRESET:
					textWriter.WriteLine("\t" + KEY_WORD_PRESET + ':' + sequenceEvent.getID());
					textWriter.WriteLine("\t" + KEY_WORD_OBSTACLE_POSITION + ':' + sequenceEvent.getZone());
					break;
				}
				textWriter.WriteLine('}');
			}
			// Dust events go last, each in its own event block holding only time and zone.
			foreach (Event dustEvent in listOfEvents)
			{
				if (dustEvent.validate() && dustEvent.getType() == EventType.DUST)
				{
					textWriter.WriteLine(KEY_WORD_EVENT + ':' + '{');
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_TIME + ':' + dustEvent.getTime());
					textWriter.WriteLine("\t" + KEY_WORD_EVENT_DUST + ':' + dustEvent.getZone());
					textWriter.WriteLine('}');
				}
			}
			// Close is called explicitly; the using declaration also disposes the writer if an
			// exception leaves the block.
			textWriter.Close();
		}
		catch
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Sets or replaces a header value, unlike parsing, where the first value for a key is kept.
	/// </summary>
	public void addHeaderEntry(string key, string value)
	{
		headerData[key] = value;
	}

	/// <summary>
	/// Returns the live list, not a copy, so changes made by the caller show up in later writes and
	/// in GetInfo.
	/// </summary>
	public List<Event> getListOfEvents()
	{
		return listOfEvents;
	}

	public Dictionary<string, string> getHeaderData()
	{
		return headerData;
	}

	public string GetHeaderOrValue(string key, string defaultValue = "")
	{
		return headerData.ContainsKey(key) ? headerData[key] : defaultValue;
	}

	/// <summary>
	/// A null argument keeps the current headers; otherwise the given dictionary itself is stored,
	/// and later reads and writes change it.
	/// </summary>
	public void setHeaderData(Dictionary<string, string> headers)
	{
		if (headers != null)
		{
			headerData = headers;
		}
	}

	/// <summary>
	/// Stores the given list itself; the read and write methods then prune and sort it in place.
	/// </summary>
	public void setListOfEvents(List<Event> events)
	{
		listOfEvents = events;
	}

	/// <summary>
	/// Counts obstacle events in two groups split by ID: below 100 and above 99. In each group,
	/// circles with the listed IDs count as power-ups and the remaining circles as front obstacles;
	/// squares count as back obstacles and both triangle kinds as side obstacles. Stars with an ID
	/// above 0 count as held stars, and nothing is pruned first.
	/// </summary>
	public SequenceInfo GetInfo()
	{
		SequenceInfo sequenceInfo = new SequenceInfo();
		// selected is a lazy query that each Count call evaluates again over the current list.
		IEnumerable<Event> selected = listOfEvents.Where((Event e) => e.getType() == EventType.OBSTACLE && e.getID() < 100);
		sequenceInfo.powerUp = selected.Where((Event e) => e.getObstacleType() == ObstacleType.CIRCLE).Count((Event e) => e.getID() == 11 || e.getID() == 12 || e.getID() == 13 || e.getID() == 22);
		sequenceInfo.obstacleBack = selected.Count((Event e) => e.getObstacleType() == ObstacleType.SQUARE);
		sequenceInfo.obstacleSide = selected.Count((Event e) => e.getObstacleType() == ObstacleType.TRIANGLE_DOWN || e.getObstacleType() == ObstacleType.TRIANGLE_UP);
		sequenceInfo.obstacleFront = selected.Count((Event e) => e.getObstacleType() == ObstacleType.CIRCLE) - sequenceInfo.powerUp;
		selected = listOfEvents.Where((Event e) => e.getType() == EventType.OBSTACLE && e.getID() > 99);
		// The IDs listed for this group are those of the first group plus 100.
		sequenceInfo.powerUpHard = selected.Where((Event e) => e.getObstacleType() == ObstacleType.CIRCLE).Count((Event e) => e.getID() == 111 || e.getID() == 112 || e.getID() == 113 || e.getID() == 122);
		sequenceInfo.obstacleBackHard = selected.Count((Event e) => e.getObstacleType() == ObstacleType.SQUARE);
		sequenceInfo.obstacleSideHard = selected.Count((Event e) => e.getObstacleType() == ObstacleType.TRIANGLE_DOWN || e.getObstacleType() == ObstacleType.TRIANGLE_UP);
		sequenceInfo.obstacleFrontHard = selected.Count((Event e) => e.getObstacleType() == ObstacleType.CIRCLE) - sequenceInfo.powerUpHard;
		sequenceInfo.totalDust = listOfEvents.Count((Event e) => e.getType() == EventType.DUST);
		selected = listOfEvents.Where((Event e) => e.getType() == EventType.STAR);
		sequenceInfo.totalStar = selected.Count();
		sequenceInfo.totalStarHold = selected.Count((Event e) => e.getID() > 0);
		return sequenceInfo;
	}
}
