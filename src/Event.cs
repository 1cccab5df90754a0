/*
 * Holds one timed entry of a track timeline: a time in milliseconds, an event kind, and every
 * parameter any kind might need, such as obstacle, border, day time, weather, scale, kit, offsets
 * and the camera tilt, curve, fade and turn values. Callers fill an instance through setters and
 * check it with validate before use. An instance can be reused by calling clear, or duplicated
 * with the copy constructor, which copies each field one by one.
 */
using UnityEngine;

/*
 * Une Event est un objet associant un temps
 * à une action (changement de kit, activation d'un effet ...)
 */
class Event
{
    /// <summary>
    /// Starts at -1 so a fresh Event fails validate until setTime gives it a time of zero or more,
    /// or more than zero for obstacles.
    /// </summary>
    private long time = -1; // ms
    private EventType typeOfEvent;
    private ObstacleType typeOfObstacle;
    private BorderType typeOfBorder;
    private DayTime dayTime;
    private Weather weather;
    private float scale = 1;
    private float zone = 3;
    private float speed;
    private float angle;
    private float height;
    private int kit = 1;
    private float animation;
    private float bigElement;
    private int id;
    private float offsetX;
    private float offsetY;
    private float tilt; // CAMERA
    private float curve; // CAMERA
    private int fadeColor;// CAMERA
    private float fadeDuration;// CAMERA
    private float zTurn;// CAMERA
    private float xTurn;// CAMERA
    private float borderTurn;// CAMERA
    private int size = 1;
    private bool shake = false;

    public Event()
    {
    }

    /*
     * Constructeur de recopie
     * */
    public Event(Event e)
    {
        // Copies all 26 fields one by one. A field added to the class must also be added here and
        // in clear, or copies and cleared events will keep old or default values for it.
        time = e.time;
        typeOfEvent = e.typeOfEvent;
        typeOfObstacle = e.typeOfObstacle;
        typeOfBorder = e.typeOfBorder;
        dayTime = e.dayTime;
        weather = e.weather;
        scale = e.scale;
        zone = e.zone;
        speed = e.speed;
        angle = e.angle;
        height = e.height;
        kit = e.kit;
        animation = e.animation;
        bigElement = e.bigElement;
        id = e.id;
        offsetX = e.offsetX;
        offsetY = e.offsetY;
        tilt = e.tilt;
        curve = e.curve;
        fadeColor = e.fadeColor;
        fadeDuration = e.fadeDuration;
        zTurn = e.zTurn;
        xTurn = e.xTurn;
        borderTurn = e.borderTurn;
        size = e.size;
        shake = e.shake;
    }

    /// <summary>
    /// Checks run in order. CUSTOM is rejected first. ELEMENT needs a non-zero obstacle value and
    /// then falls through to the general rule. OBSTACLE, BORDER, DAYTIME and WEATHER each need
    /// their own matching field set. Obstacles need a time strictly above zero while every other
    /// kind accepts zero, so an obstacle at time 0 is rejected but a border at time 0 passes. Any
    /// other kind passes when time is at least 0 and the kind is not NO_EVENT.
    /// </summary>
    public bool validate()
    {
        // Eviter de se retrouver avec des données non valides
        if (typeOfEvent == EventType.CUSTOM)
        {
            return false;
        }
        if (typeOfEvent == EventType.ELEMENT && typeOfObstacle == 0)
        {
            return false;
        }
        if (typeOfEvent == EventType.OBSTACLE)
        {
            return time > 0 && typeOfObstacle != ObstacleType.NO_OBSTACLE;
        }
        if (typeOfEvent == EventType.BORDER)
        {
            return time >= 0 && typeOfBorder != BorderType.NO_VALUE;
        }
        if (typeOfEvent == EventType.DAYTIME)
        {
            return time >= 0 && dayTime != DayTime.NO_DAY_TIME;
        }
        if (typeOfEvent == EventType.WEATHER)
        {
            return time >= 0 && weather != Weather.NO_WEATHER;
        }
        return time>=0 && typeOfEvent != EventType.NO_EVENT;
    }

    /// <summary>
    /// Puts time back to -1, the enum fields back to their NO_ values, scale and zone to 1 and 3,
    /// size to 1 and kit to 65, and zeroes the rest. The kind becomes NO_EVENT and time is
    /// negative, so a cleared event fails validate until it is filled in again.
    /// </summary>
    public void clear()
    {
        time = -1;
        typeOfEvent = EventType.NO_EVENT;
        typeOfObstacle = ObstacleType.NO_OBSTACLE;
        typeOfBorder = BorderType.NO_VALUE;
        dayTime = DayTime.NO_DAY_TIME;
        weather = Weather.NO_WEATHER;
        scale = 1f;
        zone = 3f;
        speed = 0;
        angle = 0;
        height = 0f;
        kit = 65;
        animation = 0f;
        bigElement = 0f;
        id = 0;
        offsetX = 0f;
        offsetY = 0f;
        tilt = 0f;
        curve = 0f;
        fadeColor = 0;
        fadeDuration = 0f;
        zTurn = 0f;
        xTurn = 0f;
        borderTurn = 0f;
        size = 1;
        shake = false;

    }

    /// <summary>
    /// Static test for the nine event kinds it lists, KIT through TURN. It reads no instance state,
    /// so it can classify a kind before any Event exists.
    /// </summary>
    public static bool ofSEBType(EventType t)
    {
        return t == EventType.KIT || t == EventType.ELEMENT || t == EventType.BIG_ELEMENT || t == EventType.ANIMATION ||
            t == EventType.PRESET || t == EventType.CURVE || t == EventType.TILT || t == EventType.FADE || t == EventType.TURN;
    }

    public bool isStartShake()
    {
        return shake;
    }

    public void setStartShake(bool s)
    {
        shake = s;
    }

    public void setSize(int w)
    {
        size = w;
    }

    public int getSize()
    {
        return size;
    }

    public void setZTurn(float w)
    {
        zTurn = w;
    }

    public float getZTurn()
    {
        return zTurn;
    }

    public void setXTurn(float w)
    {
        xTurn = w;
    }

    public float getXTurn()
    {
        return xTurn;
    }

    public void setBorderTurn(float w)
    {
        borderTurn = w;
    }

    public float getBorderTurn()
    {
        return borderTurn;
    }

    public void setFadeColor(int w)
    {
        fadeColor = w;
    }

    public int getFadeColor()
    {
        return fadeColor;
    }

    public void setFadeDuration(float w)
    {
        fadeDuration = w;
    }

    public float getFadeDuration()
    {
        return fadeDuration;
    }

    public void setTilt(float w)
    {
        tilt = w;
    }

    public float getTilt()
    {
        return tilt;
    }

    public void setCurve(float w)
    {
        curve = w;
    }

    public float getCurve()
    {
        return curve;
    }

    public void setTime(long time)
    {
        this.time = time;
    }

    public void setType(EventType et)
    {
        this.typeOfEvent = et;
    }

    public void setObstacleType(ObstacleType ot)
    {
        this.typeOfObstacle = ot;
    }

    public void setBorderType(BorderType bt)
    {
        this.typeOfBorder = bt;
    }

    public void setDayTime(DayTime dt)
    {
        this.dayTime = dt;
    }

    public void setWeather(Weather w)
    {
        this.weather = w;
    }

    public Weather getWeather()
    {
        return weather;
    }

    public DayTime getDayTime()
    {
        return dayTime;
    }

    public long getTime()
    {
        return time;
    }

    public EventType getType()
    {
        return typeOfEvent;
    }

    public ObstacleType getObstacleType()
    {
        return typeOfObstacle;
    }

    public BorderType getBorderType()
    {
        return typeOfBorder;
    }

    public float getScale()
    {
        return scale;
    }

    public void setScale(float s)
    {
        this.scale = s;
    }

    public void setZone(float z)
    {
        this.zone = z;
    }

    public void setSpeed(float z)
    {
        this.speed = z;
    }

    public void setAngle(float z)
    {
        this.angle = z;
    }

    public void setHeight(float z)
    {
        this.height = z;
    }

    public void setKit(int z)
    {
        this.kit = z;
    }

    public void setAnimation(float z)
    {
        this.animation = z;
    }

    public void setBigElement(float z)
    {
        this.bigElement = z;
    }

    public float getZone()
    {
        return zone;
    }

    public float getSpeed()
    {
        return speed;
    }

    public float getAngle()
    {
        return angle;
    }

    public float getHeight()
    {
        return height;
    }

    public int getKit()
    {
        return kit;
    }

    /// <summary>
    /// Rounds the stored float half up by adding 0.5 and truncating: 2.4 gives 2 and 2.5 gives 3.
    /// Because the cast truncates toward zero, -0.7 gives 0 rather than -1.
    /// </summary>
    public int getAnimation()
    {
        return (int)(animation + 0.5f);
    }

    public float getBigElement()
    {
        return bigElement;
    }

    public int getID()
    {
        return id;
    }

    public void setID(int ID)
    {
        id = ID;
    }

    public float getOffsetX()
    {
        return offsetX;
    }

    public float getOffsetY()
    {
        return offsetY;
    }

    public void setOffsetX(float f)
    {
        offsetX = f;
    }

    public void setOffsetY(float f)
    {
        offsetY = f;
    }
}
