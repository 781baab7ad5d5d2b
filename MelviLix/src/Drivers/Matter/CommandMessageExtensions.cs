/*
 * Reads one typed argument from a command's Args dictionary and turns every failure into
 * CommandMessageArgumentReadException, naming the argument and the command in the message.
 */
using System;

namespace MelviLix.Drivers.Matter
{
    public static class CommandMessageExtensions
    {
        public static T GetArgument<T>(this CommandMessage commandMessage, string argName)
        {
            try
            {
                if (commandMessage.Args == null || !commandMessage.Args.TryGetValue(argName, out var result))
                {
                    throw new CommandMessageArgumentReadException(
                        $"Argument '{argName}' is missing for command '{commandMessage?.Command}'.");
                }

                // This is a direct cast, not a conversion: a boxed long requested as int throws
                // InvalidCastException, and a stored null cast to a value type throws
                // NullReferenceException; the catch below rewraps both.
                return (T)result;
            }
            catch (CommandMessageArgumentReadException)
            {
                // Rethrown unchanged so the missing-argument message is not wrapped a second time.
                throw;
            }
            catch (Exception e)
            {
                throw new CommandMessageArgumentReadException(
                    $"Failed to read argument '{argName}' as '{typeof(T).Name}' for command '{commandMessage?.Command}': {e.Message}");
            }
        }
    }
}
