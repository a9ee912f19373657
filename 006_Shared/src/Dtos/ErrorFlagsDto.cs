/*
 * Three 32-bit flag words plus bit-number/name pairs; record equality compares the Bits array by
 * reference, not by contents.
 */
namespace Shared.Dtos;

public record ErrorFlagsDto(uint Current, uint OccurredLastTime, uint OccurredFromBegin, ErrorBitDto[] Bits);

public record ErrorBitDto(int Bit, string Name);
