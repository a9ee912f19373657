/*
 * Carries recording-wide reading and error counts for one serial number, with per-bit breakdowns;
 * either timestamp may be null.
 */
using System;

namespace Shared.Dtos;

public record ErrorStatisticsDto(DateTime? Since, DateTime? LastReading, long Readings, long ReadingsWithErrors, string SerialNumber, ErrorBitStatisticsDto[] Bits);
