/*
 * Enums naming device kinds, point kinds and gestures, plus DaySelection, whose only member is
 * None. DeviceType and DevicePointType fill the type fields of the message and device classes.
 */
namespace Torbelix.Automation.Pcl.Common.Models
{
    public enum DeviceType
    {
        SmartBoardDirect,
        Appliance,
        SmartBoard,
        SmartBoardObsolete,
        SmartBoardTouch,
        Sb50,
        Appliance16,
        Sb50Touch4_12,
        SmartRelay,
        IrDevice,
        TempSensorThermostat,
        LaserSensor,
        SmartGas,
        SmokeSensor,
        GestureSensor,
        IrBlaster,
        IrGestureSensor,
        RGBNode,
        DoorLock,
        MirovioEDL,
        /// <summary>
        /// This has value 20, and the alias below shares it, so ToString on this value may give
        /// either name.
        /// </summary>
        RoomController,

        /// <summary>
        /// Second name of the room controller: the same device type.
        /// </summary>
        HomeAutomationController = RoomController
    }

    public enum DevicePointType
    {
        Relay,
        Lock,
        Dimmer,
        Dimmer0_10,
        TataSkyIr,
        AirtelIr,
        DishTvIr,
        VideoconD2H,
        GestureAlert
    }

    public enum DaySelection
    {
        None
    }

    public enum GestureType
    {
        Up,
        Down,
        Left,
        Right,
        Hold
    }
}
