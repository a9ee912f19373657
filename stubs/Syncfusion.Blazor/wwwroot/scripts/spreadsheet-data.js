/*
 * Piece of the stand-in browser side of the spreadsheet (001), loaded by spreadsheet.js: data.
 */
