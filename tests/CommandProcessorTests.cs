using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Factory.Command;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Services.Command;
using security_gear_lib_api.src.Enumerators;
using Xunit;

namespace tests;

/// <summary>
/// The processor looks its handlers up under the configured module, which the program's tests
/// switch: these run in their collection, one at a time with them.
/// </summary>
[Collection("program")]
public class CommandProcessorTests
{
    private class OkHandler : ICommandHandler
    {
        public Task<CommandProcessingResult?> HandleCommandAsync(Command command, DeviceCommon device, CancellationToken cancellationToken)
            => Task.FromResult<CommandProcessingResult?>(CommandProcessingResult.Ok());
    }

    /// <summary>
    /// Each given code gets a handler that always succeeds, registered under AkitaSoft only. With
    /// no codes the factory is empty, so every code lacks a handler.
    /// </summary>
    private static CommandProcessor Processor(params int[] codes) =>
        new(new DictionaryBasedHandlerFactory(codes.ToDictionary(c => (SystemModule.AkitaSoft, c), c => (ICommandHandler)new OkHandler())));

    /// <summary>
    /// When a command is passed in, type and parameter are ignored and that command is run as it
    /// is, so the test can read its Status and ErrorDescription afterwards.
    /// </summary>
    private static Task<CommandProcessingResult?> Run(CommandProcessor processor, DeviceCommandType type, string? parameter, Command? command = null)
    {
        command ??= new Command { DeviceCommandType = (int)type, Parameter = parameter, Status = CommandStatus.Pending };
        return processor.ProcessCommandAsync(command, new tormedex.src.DTO.Device(), CancellationToken.None);
    }

    [Fact]
    public async Task A_code_without_handler_fails_as_not_implemented()
    {
        var result = await Run(Processor(), DeviceCommandType.AddTimeRanges, null);

        Assert.False(result!.Success);
        Assert.Contains("não implementado", result.ErrorMessage);
    }

    [Fact]
    public async Task A_delete_command_with_a_non_numeric_person_ends_CompletedError()
    {
        var command = new Command { DeviceCommandType = (int)DeviceCommandType.DeleteUserOnTerminal, Parameter = "abc", Status = CommandStatus.Pending };

        // The type and parameter given here go unused, since the prepared command is passed in.
        var result = await Run(Processor((int)DeviceCommandType.DeleteUserOnTerminal), default, null, command);

        Assert.False(result!.Success);
        Assert.Equal(CommandStatus.CompletedError, command.Status);
        Assert.Contains("O parâmetro deve ser o código da pessoa!", command.ErrorDescription);
    }

    [Theory]
    [InlineData("05/03/2024", true)]
    [InlineData("2024-03-05", false)]
    public async Task A_date_command_takes_only_dd_MM_yyyy(string parameter, bool valid)
    {
        // The same day is written two ways, and only the dd/MM/yyyy form succeeds.
        var result = await Run(Processor((int)DeviceCommandType.SetInitialSyncDate), DeviceCommandType.SetInitialSyncDate, parameter);

        Assert.Equal(valid, result!.Success);
    }
}
