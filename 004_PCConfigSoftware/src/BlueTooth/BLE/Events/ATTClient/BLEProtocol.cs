/*
 * Declares the delegate types that typed event members use, one for each event-argument class, all
 * in the standard (object sender, args) shape. The Events namespaces and the Responses namespaces
 * have the same subgroups (ATTClient, Attributes, Connection, Flash, GAP, Hardware, SM, System),
 * and only Responses adds Test. No state or logic lives here. Each delegate only fixes which
 * argument type a handler receives, and C# finds that type by ordinary name lookup, starting in
 * the enclosing namespace and moving outward.
 */
namespace BlueTooth.BLE.Events.ATTClient
{
    /// <summary>
    /// Every delegate here returns void, so an event built on it can hold several handlers. When
    /// the event is invoked directly, they run one after another in subscription order. An
    /// exception thrown by one handler skips the handlers after it. An event with no subscribers
    /// holds null, so raising it needs a null check first.
    /// </summary>
    public delegate void AttributeFoundEventHandler(object sender, AttributeFoundEventArgs e);
    public delegate void AttributeValueEventHandler(object sender, AttributeValueEventArgs e);
    public delegate void FindInformationFoundEventHandler(object sender, FindInformationFoundEventArgs e);
    public delegate void GroupFoundEventHandler(object sender, GroupFoundEventArgs e);
    public delegate void IndicatedEventHandler(object sender, IndicatedEventArgs e);
    public delegate void ProcedureCompletedEventHandler(object sender, ProcedureCompletedEventArgs e);
    /// <summary>
    /// This is a different type from ReadMultipleEventHandler in Responses.ATTClient. The two take
    /// different argument types and cannot be swapped for each other without an explicit
    /// conversion.
    /// </summary>
    public delegate void ReadMultipleResponseEventHandler(object sender, ReadMultipleResponseEventArgs e);
}

namespace BlueTooth.BLE.Events.Attributes
{
    /// <summary>
    /// This has the same name as the StatusEventHandler in Events.Connection, but the two are
    /// separate and incompatible delegate types. A file that imports both namespaces must qualify
    /// the name, or the reference is ambiguous and fails to compile.
    /// </summary>
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);
    public delegate void UserReadRequestEventHandler(object sender, UserReadRequestEventArgs e);
    public delegate void ValueEventHandler(object sender, ValueEventArgs e);
}

namespace BlueTooth.BLE.Events.Connection
{
    /// <summary>
    /// DisconnectedEventHandler is easy to mix up with DisconnectEventHandler in
    /// Responses.Connection. Choose by namespace, because each takes its own argument type.
    /// </summary>
    public delegate void DisconnectedEventHandler(object sender, DisconnectedEventArgs e);
    public delegate void FeatureIndEventHandler(object sender, FeatureIndEventArgs e);
    public delegate void RawRXEventHandler(object sender, RawRXEventArgs e);
    /// <summary>
    /// The StatusEventArgs named here binds to the nearest declaration found from
    /// BlueTooth.BLE.Events.Connection outward. It need not be the same type that the Attributes
    /// version of this delegate binds to.
    /// </summary>
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);
    /// <summary>
    /// The matching Responses delegate is VersionUpdateEventHandler, which takes a different
    /// argument type, so a handler written for one does not fit the other.
    /// </summary>
    public delegate void VersionIndEventHandler(object sender, VersionIndEventArgs e);
}

namespace BlueTooth.BLE.Events.Flash
{
    /// <summary>
    /// This is the only delegate under Events.Flash. The other Flash delegates are under
    /// Responses.Flash.
    /// </summary>
    public delegate void PSKeyEventHandler(object sender, PSKeyEventArgs e);
}

namespace BlueTooth.BLE.Events.GAP
{
    public delegate void ModeChangedEventHandler(object sender, ModeChangedEventArgs e);
    public delegate void ScanResponseEventHandler(object sender, ScanResponseEventArgs e);
}

namespace BlueTooth.BLE.Events.Hardware
{
    public delegate void ADCResultEventHandler(object sender, ADCResultEventArgs e);
    public delegate void IOPortStatusEventHandler(object sender, IOPortStatusEventArgs e);
    /// <summary>
    /// This differs from SetSoftTimerEventHandler in Responses.Hardware. A handler for this one
    /// receives SoftTimerEventArgs, not the SetSoftTimer arguments.
    /// </summary>
    public delegate void SoftTimerEventHandler(object sender, SoftTimerEventArgs e);
}

namespace BlueTooth.BLE.Events.SM
{
    public delegate void BondStatusEventHandler(object sender, BondStatusEventArgs e);
    public delegate void BondingFailEventHandler(object sender, BondingFailEventArgs e);
    public delegate void PasskeyDisplayEventHandler(object sender, PasskeyDisplayEventArgs e);
    public delegate void PasskeyRequestEventHandler(object sender, PasskeyRequestEventArgs e);
    public delegate void SMPDataEventHandler(object sender, SMPDataEventArgs e);
}

namespace BlueTooth.BLE.Events.System
{
    public delegate void BootEventHandler(object sender, BootEventArgs e);
    /// <summary>
    /// This has the same name as DebugEventHandler in Responses.Test. Like the Status pair, the two
    /// are separate types, so code that imports both namespaces must qualify the name.
    /// </summary>
    public delegate void DebugEventHandler(object sender, DebugEventArgs e);
    /// <summary>
    /// The watermark delegates here are separate types from EndpointRXEventHandler and
    /// EndpointTXEventHandler in Responses.System, even though their names overlap.
    /// </summary>
    public delegate void EndpointWatermarkRXEventHandler(object sender, EndpointWatermarkRXEventArgs e);
    public delegate void EndpointWatermarkTXEventHandler(object sender, EndpointWatermarkTXEventArgs e);
    public delegate void NoLicenseKeyEventHandler(object sender, NoLicenseKeyEventArgs e);
    public delegate void ScriptFailureEventHandler(object sender, ScriptFailureEventArgs e);
}

namespace BlueTooth.BLE.Responses.ATTClient
{
    /// <summary>
    /// The Responses namespaces start here. Each of their delegates is a separate type from any
    /// Events delegate with a similar name, for example FindInformationEventHandler here and
    /// FindInformationFoundEventHandler in Events.ATTClient.
    /// </summary>
    public delegate void AttributeWriteEventHandler(object sender, AttributeWriteEventArgs e);
    public delegate void ExecuteWriteEventHandler(object sender, ExecuteWriteEventArgs e);
    public delegate void FindByTypeValueEventHandler(object sender, FindByTypeValueEventArgs e);
    public delegate void FindInformationEventHandler(object sender, FindInformationEventArgs e);
    public delegate void IndicateConfirmEventHandler(object sender, IndicateConfirmEventArgs e);
    public delegate void PrepareWriteEventHandler(object sender, PrepareWriteEventArgs e);
    public delegate void ReadByGroupTypeEventHandler(object sender, ReadByGroupTypeEventArgs e);
    public delegate void ReadByHandleEventHandler(object sender, ReadByHandleEventArgs e);
    public delegate void ReadByTypeEventHandler(object sender, ReadByTypeEventArgs e);
    public delegate void ReadLongEventHandler(object sender, ReadLongEventArgs e);
    /// <summary>
    /// This pairs by name with ReadMultipleResponseEventHandler in Events.ATTClient, but that type
    /// takes ReadMultipleResponseEventArgs, not ReadMultipleEventArgs.
    /// </summary>
    public delegate void ReadMultipleEventHandler(object sender, ReadMultipleEventArgs e);
    public delegate void WriteCommandEventHandler(object sender, WriteCommandEventArgs e);
}

namespace BlueTooth.BLE.Responses.Attributes
{
    /// <summary>
    /// ReadEventHandler and WriteEventHandler here sit beside ValueEventHandler and
    /// UserReadRequestEventHandler in Events.Attributes. Which one a subscriber needs depends only
    /// on the namespace and argument type it is bound to.
    /// </summary>
    public delegate void ReadEventHandler(object sender, ReadEventArgs e);
    public delegate void ReadTypeEventHandler(object sender, ReadTypeEventArgs e);
    public delegate void UserReadResponseEventHandler(object sender, UserReadResponseEventArgs e);
    public delegate void UserWriteResponseEventHandler(object sender, UserWriteResponseEventArgs e);
    public delegate void WriteEventHandler(object sender, WriteEventArgs e);
}

namespace BlueTooth.BLE.Responses.Connection
{
    public delegate void ChannelMapGetEventHandler(object sender, ChannelMapGetEventArgs e);
    public delegate void ChannelMapSetEventHandler(object sender, ChannelMapSetEventArgs e);
    /// <summary>
    /// DisconnectEventHandler differs from DisconnectedEventHandler in Events.Connection. Attaching
    /// a method with the wrong argument type fails at compile time.
    /// </summary>
    public delegate void DisconnectEventHandler(object sender, DisconnectEventArgs e);
    public delegate void FeaturesGetEventHandler(object sender, FeaturesGetEventArgs e);
    public delegate void GetRssiEventHandler(object sender, GetRssiEventArgs e);
    public delegate void GetStatusEventHandler(object sender, GetStatusEventArgs e);
    public delegate void RawTXEventHandler(object sender, RawTXEventArgs e);
    public delegate void UpdateEventHandler(object sender, UpdateEventArgs e);
    public delegate void VersionUpdateEventHandler(object sender, VersionUpdateEventArgs e);
}

namespace BlueTooth.BLE.Responses.Flash
{
    /// <summary>
    /// Responses.Flash holds eight delegates, and none of them share a type with PSKeyEventHandler
    /// in Events.Flash.
    /// </summary>
    public delegate void ErasePageEventHandler(object sender, ErasePageEventArgs e);
    public delegate void PSDefragEventHandler(object sender, PSDefragEventArgs e);
    public delegate void PSDumpEventHandler(object sender, PSDumpEventArgs e);
    public delegate void PSEraseAllEventHandler(object sender, PSEraseAllEventArgs e);
    public delegate void PSEraseEventHandler(object sender, PSEraseEventArgs e);
    public delegate void PSLoadEventHandler(object sender, PSLoadEventArgs e);
    public delegate void PSSaveEventHandler(object sender, PSSaveEventArgs e);
    public delegate void WriteWordsEventHandler(object sender, WriteWordsEventArgs e);
}
namespace BlueTooth.BLE.Responses.GAP
{
    /// <summary>
    /// The GAP response delegates have no same-named counterparts in Events.GAP, which declares
    /// only ModeChangedEventHandler and ScanResponseEventHandler.
    /// </summary>
    public delegate void ConnectDirectEventHandler(object sender, ConnectDirectEventArgs e);
    public delegate void ConnectSelectiveEventHandler(object sender, ConnectSelectiveEventArgs e);
    public delegate void DiscoverEventHandler(object sender, DiscoverEventArgs e);
    public delegate void EndProcedureEventHandler(object sender, EndProcedureEventArgs e);
    public delegate void SetAdvDataEventHandler(object sender, SetAdvDataEventArgs e);
    public delegate void SetAdvParametersEventHandler(object sender, SetAdvParametersEventArgs e);
    public delegate void SetDirectedConnectableModeEventHandler(object sender, SetDirectedConnectableModeEventArgs e);
    public delegate void SetFilteringEventHandler(object sender, SetFilteringEventArgs e);
    public delegate void SetModeEventHandler(object sender, SetModeEventArgs e);
    public delegate void SetPrivacyFlagsEventHandler(object sender, SetPrivacyFlagsEventArgs e);
    public delegate void SetScanParametersEventHandler(object sender, SetScanParametersEventArgs e);
}

namespace BlueTooth.BLE.Responses.Hardware
{
    /// <summary>
    /// ADCReadEventHandler takes ADCReadEventArgs. ADCResultEventHandler in Events.Hardware takes
    /// ADCResultEventArgs, so the two are not interchangeable.
    /// </summary>
    public delegate void ADCReadEventHandler(object sender, ADCReadEventArgs e);
    public delegate void I2CReadEventHandler(object sender, I2CReadEventArgs e);
    public delegate void I2CWriteEventHandler(object sender, I2CWriteEventArgs e);
    public delegate void IOPortConfigDirectionEventHandler(object sender, IOPortConfigDirectionEventArgs e);
    public delegate void IOPortConfigFunctionEventHandler(object sender, IOPortConfigFunctionEventArgs e);
    public delegate void IOPortConfigIrqEventHandler(object sender, IOPortConfigIrqEventArgs e);
    public delegate void IOPortConfigPullEventHandler(object sender, IOPortConfigPullEventArgs e);
    public delegate void IOPortReadEventHandler(object sender, IOPortReadEventArgs e);
    public delegate void IOPortWriteEventHandler(object sender, IOPortWriteEventArgs e);
    public delegate void SPIConfigEventHandler(object sender, SPIConfigEventArgs e);
    public delegate void SPITransferEventHandler(object sender, SPITransferEventArgs e);
    public delegate void SetSoftTimerEventHandler(object sender, SetSoftTimerEventArgs e);
    public delegate void SetTxpowerEventHandler(object sender, SetTxpowerEventArgs e);
    public delegate void TimerComparatorEventHandler(object sender, TimerComparatorEventArgs e);
}

namespace BlueTooth.BLE.Responses.SM
{
    /// <summary>
    /// The SM response delegates are separate types from the bond and passkey delegates in
    /// Events.SM. For example, PasskeyEntryEventHandler here is unrelated to
    /// PasskeyRequestEventHandler there.
    /// </summary>
    public delegate void DeleteBondingEventHandler(object sender, DeleteBondingEventArgs e);
    public delegate void EncryptStartEventHandler(object sender, EncryptStartEventArgs e);
    public delegate void GetBondsEventHandler(object sender, GetBondsEventArgs e);
    public delegate void PasskeyEntryEventHandler(object sender, PasskeyEntryEventArgs e);
    public delegate void SetBondableModeEventHandler(object sender, SetBondableModeEventArgs e);
    public delegate void SetOobDataEventHandler(object sender, SetOobDataEventArgs e);
    public delegate void SetParametersEventHandler(object sender, SetParametersEventArgs e);
}

namespace BlueTooth.BLE.Responses.System
{
    public delegate void AddressGetEventHandler(object sender, AddressGetEventArgs e);
    /// <summary>
    /// EndpointRXEventHandler and EndpointTXEventHandler are not the watermark delegates declared
    /// in Events.System. Each takes its own argument type.
    /// </summary>
    public delegate void EndpointRXEventHandler(object sender, EndpointRXEventArgs e);
    public delegate void EndpointSetWatermarksEventHandler(object sender, EndpointSetWatermarksEventArgs e);
    public delegate void EndpointTXEventHandler(object sender, EndpointTXEventArgs e);
    public delegate void GetConnectionsEventHandler(object sender, GetConnectionsEventArgs e);
    public delegate void GetCountersEventHandler(object sender, GetCountersEventArgs e);
    public delegate void GetInfoEventHandler(object sender, GetInfoEventArgs e);
    public delegate void HelloEventHandler(object sender, HelloEventArgs e);
    public delegate void ReadMemoryEventHandler(object sender, ReadMemoryEventArgs e);
    public delegate void RegReadEventHandler(object sender, RegReadEventArgs e);
    public delegate void RegWriteEventHandler(object sender, RegWriteEventArgs e);
    public delegate void ResetEventHandler(object sender, ResetEventArgs e);
    public delegate void WhitelistAppendEventHandler(object sender, WhitelistAppendEventArgs e);
    public delegate void WhitelistClearEventHandler(object sender, WhitelistClearEventArgs e);
    public delegate void WhitelistRemoveEventHandler(object sender, WhitelistRemoveEventArgs e);
}

namespace BlueTooth.BLE.Responses.Test
{
    /// <summary>
    /// Test exists only under Responses. Its DebugEventHandler repeats the name used in
    /// Events.System, so the same qualification rule applies there.
    /// </summary>
    public delegate void DebugEventHandler(object sender, DebugEventArgs e);
    public delegate void GetChannelMapEventHandler(object sender, GetChannelMapEventArgs e);
    public delegate void PHYEndEventHandler(object sender, PHYEndEventArgs e);
    public delegate void PHYRXEventHandler(object sender, PHYRXEventArgs e);
    public delegate void PHYResetEventHandler(object sender, PHYResetEventArgs e);
    /// <summary>
    /// PHYTXEventHandler is the last of the six Test delegates. All six follow the same (object
    /// sender, args) shape as every other delegate declared here.
    /// </summary>
    public delegate void PHYTXEventHandler(object sender, PHYTXEventArgs e);
}
