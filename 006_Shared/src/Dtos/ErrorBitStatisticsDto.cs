/*
 * Holds reading and occurrence counts for one numbered, named error bit, with nullable first and
 * last sighting times.
 */
using System;

namespace Shared.Dtos;

public record ErrorBitStatisticsDto(int Bit, string Name, long Readings, long Occurrences, DateTime? FirstSeen, DateTime? LastSeen);
