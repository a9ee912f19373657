/*
 * Stand-in browser side of the spreadsheet (001): the sfBlazor.Spreadsheet functions the component
 * calls through JS interop, and only those. The component renders the sheet itself (cells are
 * td.e-cell elements whose data-uid is their address); this script reports the sheet size, opens
 * and reads workbook files chosen in the browser, downloads saved files, places and reads the cell
 * editor, marks the selection, and forwards undo/redo keys to the component's JSInvokable handlers.
 * The vendor theme stylesheet is absent too, so the script adds the few layout rules the sheet needs
 * (header, row header and cell tables side by side in the sheet panel) and forwards cell clicks,
 * the sheet's keys (arrows, Shift+arrows, Ctrl+A, Ctrl+Home/End, PageUp/PageDown, Delete) and
 * typing (start of an edit) to the component; the formula bar follows the cell editor and edits
 * the active cell, and the name box selects an address typed into it (other new text names the
 * selection).
 */
window.sfBlazor = window.sfBlazor || {};
(function () {
    var instances = {};
    var CHUNK = 32000;

    function get(dataId) { return instances[dataId]; }

    // Layout of the sheet panel: the rendered cell window scrolls (vertically over the height of the
    // content's virtual track, horizontally over the rendered columns) under the column header and
    // beside the row header, which follow the scroll; the separate horizontal scroller is not used.
    var CSS = [
        '.e-spreadsheet{display:flex;flex-direction:column;box-sizing:border-box;border:1px solid #d0d0d0;font-family:Calibri,Arial,sans-serif}',
        '.e-spreadsheet>*{flex:none}',
        '.e-spreadsheet:focus{outline:none}',
        '.e-spreadsheet .e-formula-bar-panel{display:flex;align-items:center;gap:4px;border-top:1px solid #d0d0d0;padding:2px}',
        '.e-spreadsheet .e-formula-bar-panel .e-formula-bar{flex:1 1 auto;resize:none;height:20px}',
        '.e-spreadsheet .e-sheet-panel{flex:1 1 0;min-height:0;height:auto!important;position:relative;overflow:hidden;border-top:1px solid #d0d0d0}',
        '.e-spreadsheet .e-sheet{position:relative;height:100%;display:flex;flex-direction:column}',
        '.e-spreadsheet .e-header-panel{position:relative;flex:none;height:21px;overflow:hidden;margin-right:0!important;background:#f3f3f3}',
        '.e-spreadsheet .e-selectall-container{position:absolute;left:0;top:0;height:100%;box-sizing:border-box;border-right:1px solid #d0d0d0}',
        '.e-spreadsheet .e-selectall{display:none}',
        '.e-spreadsheet .e-column-header{position:absolute;top:0;height:100%;overflow:hidden}',
        '.e-spreadsheet .e-main-panel{position:relative;flex:1 1 0;min-height:0;overflow:auto}',
        '.e-spreadsheet .e-row-header{position:absolute;left:0;top:0;overflow:visible;background:#f3f3f3;z-index:2}',
        '.e-spreadsheet .e-sheet-content{position:absolute;top:0}',
        '.e-spreadsheet .e-sheet-content>.e-virtualtrack{position:absolute;top:0;left:0;width:1px!important;visibility:hidden}',
        '.e-spreadsheet .e-header-panel .e-virtualtrack,.e-spreadsheet .e-scrollbar,.e-spreadsheet .e-file-input,.e-spreadsheet .e-hide{display:none!important}',
        '.e-spreadsheet .e-table{border-collapse:separate;border-spacing:0;table-layout:fixed;width:0}',
        '.e-spreadsheet .e-table td,.e-spreadsheet .e-table th{box-sizing:border-box;padding:0 3px;border-right:1px solid #e0e0e0;border-bottom:1px solid #e0e0e0;overflow:hidden;white-space:nowrap;font-size:14px;line-height:18px;vertical-align:bottom;font-weight:normal}',
        '.e-spreadsheet .e-table .e-header-cell{text-align:center;vertical-align:middle;font-size:12px;color:#333;background:#f3f3f3;border-color:#d0d0d0;position:relative}',
        '.e-spreadsheet .e-table td.e-right-align{text-align:right}',
        '.e-spreadsheet .e-table td.e-wraptext{white-space:normal;overflow-wrap:break-word}',
        '.e-spreadsheet .e-table td.e-selected{background-image:linear-gradient(rgba(33,115,70,.12),rgba(33,115,70,.12))}',
        '.e-spreadsheet .e-spreadsheet-edit{display:none;box-sizing:border-box;padding:0 3px;font-size:14px;line-height:18px;white-space:pre;outline:2px solid #217346;outline-offset:-2px}',
        '.e-spreadsheet .e-sheet-content.e-hide-gridlines td.e-cell{border-color:transparent}',
        '.e-spreadsheet .e-sheet-tab-panel{display:flex;align-items:center;border-top:1px solid #d0d0d0}',
        '.e-spreadsheet .e-add-sheet-tab .e-plus::before{content:"+";font-size:16px;line-height:14px}',
        '.e-spreadsheet .e-sheets-list .e-btn-icon.e-icons:not(.e-caret)::before{content:"\\2630"}'
    ].join('\n');

    // Adds a style element with the rules once, under its id (the script's pieces add theirs too).
    function addStyles(id, rules) {
        if (document.getElementById(id)) { return; }
        var style = document.createElement('style');
        style.id = id;
        style.textContent = rules;
        document.head.appendChild(style);
    }

    function cell(root, address) {
        return address ? root.querySelector('td.e-cell[data-uid="' + String(address).split(':')[0] + '"]') : null;
    }

    // "B3" -> {row: 3, col: 2}
    function parse(address) {
        var m = /^([A-Z]+)(\d+)$/i.exec(address || '');
        if (!m) { return null; }
        var col = 0;
        for (var i = 0; i < m[1].length; i++) { col = col * 26 + (m[1].toUpperCase().charCodeAt(i) - 64); }
        return { row: parseInt(m[2], 10), col: col };
    }

    function markSelection(dataId, range, activeCell) {
        var s = get(dataId);
        if (!s) { return; }
        // Cells re-rendered for other rows may keep a mark in their style without the class.
        s.element.querySelectorAll('td.e-cell.e-selected, td.e-cell[style*="outline"]').forEach(function (td) { td.classList.remove('e-selected'); td.style.outline = ''; });
        (range || '').split(' ').forEach(function (part) {
            var ends = part.split(':');
            var a = parse(ends[0]), b = parse(ends[1] || ends[0]);
            if (!a || !b) { return; }
            s.element.querySelectorAll('td.e-cell[data-uid]').forEach(function (td) {
                var p = parse(td.getAttribute('data-uid'));
                if (p && p.row >= Math.min(a.row, b.row) && p.row <= Math.max(a.row, b.row) && p.col >= Math.min(a.col, b.col) && p.col <= Math.max(a.col, b.col)) {
                    td.classList.add('e-selected');
                }
            });
        });
        if (activeCell) { s.active = String(activeCell).split(':')[0]; }
        var active = cell(s.element, activeCell || (range || '').split(' ').pop());
        if (active) { active.style.outline = '2px solid #217346'; active.style.outlineOffset = '-2px'; }
        // The selected range, and a hook the grid piece uses to move what follows the selection.
        s.range = range || '';
        if (s.onMark) { s.onMark(); }
    }

    function sizeArgs(element) {
        var width = Math.max(element.clientWidth || 0, 640);
        return { axis: '', scrollerWidth: width, scrollbarWidth: 17, startColumnIndex: 1, virtualTableWidth: width };
    }

    function noop() { }

    // 3, 2 -> "B3"
    function address(row, col) {
        var name = '';
        for (var c = col; c > 0; c = Math.floor((c - 1) / 26)) { name = String.fromCharCode(65 + (c - 1) % 26) + name; }
        return name + row;
    }

    function editorOf(s) { return s.element.querySelector('.e-spreadsheet-edit'); }

    function editing(s) { var editor = editorOf(s); return !!editor && editor.style.display === 'block'; }

    // Selects the cells from the anchor to the target and tells the component (zero-based row).
    function selectCells(s, anchor, target) {
        var range = anchor + ':' + target;
        s.active = anchor;
        markSelection(s.dataId, range, anchor);
        s.dotnetRef.invokeMethodAsync('UpdateSelectedRange', range, 'CellSelected', parse(anchor).row - 1, false);
    }

    function placeCaretAtEnd(editor) {
        var range = document.createRange();
        range.selectNodeContents(editor);
        range.collapse(false);
        var selection = window.getSelection();
        selection.removeAllRanges();
        selection.addRange(range);
    }

    function placeEditor(s, editor, td) {
        if (!editor || !td) { return; }
        var box = td.getBoundingClientRect();
        editor.style.position = 'fixed';
        editor.style.left = box.left + 'px';
        editor.style.top = box.top + 'px';
        editor.style.minWidth = box.width + 'px';
        editor.style.minHeight = box.height + 'px';
        editor.style.display = 'block';
        editor.style.background = '#fff';
        editor.style.zIndex = 10;
    }

    // Opens the cell editor on a cell with the given text (the cell's shown text when none), and
    // tells the component that editing has started (zero-based row and column).
    function openEditor(s, target, text) {
        var editor = editorOf(s);
        var td = cell(s.element, target);
        if (!editor || !td) { return; }
        var wasOpen = editing(s);
        placeEditor(s, editor, td);
        editor.textContent = text != null ? text : td.textContent;
        var input = formulaInput(s);
        if (input) {
            if (s.barText == null) { s.barText = input.value; }
            input.value = editor.textContent;
        }
        editor.focus();
        placeCaretAtEnd(editor);
        setTimeout(function () { placeCaretAtEnd(editor); }, 0);
        if (wasOpen) { return; }
        var p = parse(target);
        s.dotnetRef.invokeMethodAsync('StartEdit', true, p.row - 1, p.col - 1, false).then(function (started) {
            if (!started) { window.sfBlazor.Spreadsheet.exitEditMode(s.dataId, editor); }
        });
    }

    // Vertical virtual scrolling: when the visible rows leave the rendered window, the component is
    // asked for a new window (one-based rows) moved down by the default row height per row.
    function onVerticalScroll(s, panel) {
        var rows = s.element.querySelectorAll('.e-content-table tbody tr[aria-rowindex]');
        if (!rows.length) { return; }
        var height = rows[0].getBoundingClientRect().height || 20;
        var first = Math.floor(panel.scrollTop / height) + 1;
        var visible = Math.ceil(panel.clientHeight / height) + 1;
        var start = parseInt(rows[0].getAttribute('aria-rowindex'), 10);
        var end = parseInt(rows[rows.length - 1].getAttribute('aria-rowindex'), 10);
        if (first >= start && first + visible <= end) { return; }
        var newStart = Math.max(1, first - 5);
        s.dotnetRef.invokeMethodAsync('VirtualRefresh', {
            axis: 'Y', virtualStartIndex: newStart, virtualEndIndex: first + visible + 10, translateY: (newStart - 1) * 20
        }, Math.round(panel.scrollTop));
    }

    // Rows and columns of the sheet (from the options the component sends).
    function sheetSize(s) {
        var sheet = (s.options && s.options.currentSheet) || {};
        return { rows: sheet.rowCount || 1000, cols: sheet.columnCount || 200 };
    }

    function clamp(value, max) { return Math.max(1, Math.min(max, value)); }

    function rowHeight(s) {
        var tr = s.element.querySelector('.e-content-table tbody tr[aria-rowindex]');
        return (tr && tr.getBoundingClientRect().height) || 20;
    }

    // The far end of the selection from the active cell.
    function selectionEnd(s) {
        var ends = String(s.range || '').trim().split(' ').pop().split(':');
        if (ends.length === 2 && parse(ends[0]) && parse(ends[1])) { return ends[0] === s.active ? ends[1] : ends[0]; }
        return s.active || 'A1';
    }

    // Whether a cell lies in the selected range (of more than one cell).
    function inSelection(s, target) {
        var ends = String(s.range || '').trim().split(' ').pop().split(':');
        var a = parse(ends[0]), b = parse(ends[1] || ends[0]), p = parse(target);
        if (!a || !b || !p || (a.row === b.row && a.col === b.col)) { return false; }
        return p.row >= Math.min(a.row, b.row) && p.row <= Math.max(a.row, b.row) && p.col >= Math.min(a.col, b.col) && p.col <= Math.max(a.col, b.col);
    }

    // Brings a cell into view; a cell outside the rendered rows is scrolled to (the component
    // then renders its rows).
    function reveal(s, target) {
        var td = cell(s.element, target);
        var panel = s.element.querySelector('.e-main-panel');
        if (td && td.scrollIntoView) {
            td.scrollIntoView({ block: 'nearest', inline: 'nearest' });
        } else if (panel && parse(target)) {
            panel.scrollTop = Math.max(0, (parse(target).row - 1) * rowHeight(s) - panel.clientHeight / 2);
        }
    }

    // Moves the active cell (one cell selected) and tells the component as a key navigation.
    function moveActive(s, next) {
        s.active = next;
        markSelection(s.dataId, next + ':' + next, next);
        s.dotnetRef.invokeMethodAsync('SheetKeyDown', next, next + ':' + next, '', '');
        reveal(s, next);
    }

    function formulaInput(s) { return s.element.querySelector('.e-formula-bar-panel textarea.e-formula-bar'); }

    // The formula bar shows what is typed in the cell editor; when the edit ends it gets back the
    // text the component last gave it, which the component then replaces with the new active
    // cell's content (it only sends a change).
    function attachFormulaBar(s) {
        var input = formulaInput(s);
        var editor = editorOf(s);
        if (!input || !editor) { return; }
        editor.addEventListener('input', function () {
            if (s.barText == null) { s.barText = input.value; }
            input.value = editor.innerText.replace(/\n$/, '');
        });
        // Typing in the formula bar edits the active cell: Enter (or leaving the bar) writes the
        // text to the cell through the component's formula bar update, Escape puts it back.
        var bar = null;
        function end(commit) {
            var b = bar;
            bar = null;
            if (!b || !b.started) { return Promise.resolve(); }
            var text = input.value;
            if (!commit) { input.value = b.original; }
            var p = parse(b.cell);
            var done = commit ? s.dotnetRef.invokeMethodAsync('UpdateCell', text) : Promise.resolve();
            return done.then(function () { return s.dotnetRef.invokeMethodAsync('StartEdit', false, p.row - 1, p.col - 1, false); })
                .then(function () { return s.dotnetRef.invokeMethodAsync('SheetKeyDown', s.active, s.range || s.active, '', ''); });
        }
        input.addEventListener('focus', function () {
            if (editing(s)) { return; }
            bar = { original: input.value, cell: s.active || 'A1', started: false };
        });
        input.addEventListener('input', function () {
            if (editing(s)) {
                // An open cell editor takes the text too and ends the edit as its own keys do.
                editor.textContent = input.value;
                return;
            }
            if (!bar || bar.started) { return; }
            bar.started = true;
            var p = parse(bar.cell);
            s.dotnetRef.invokeMethodAsync('StartEdit', true, p.row - 1, p.col - 1, false).then(function (started) {
                if (!started && bar) { input.value = bar.original; bar = null; }
            });
        });
        input.addEventListener('keydown', function (e) {
            if ((e.key === 'Enter' && !e.altKey) || e.key === 'Escape') {
                e.preventDefault();
                if (editing(s)) {
                    editor.textContent = input.value;
                    editor.dispatchEvent(new KeyboardEvent('keydown', { key: e.key, code: e.key, bubbles: true }));
                    return;
                }
                end(e.key === 'Enter');
                s.element.focus();
            }
        });
        input.addEventListener('blur', function () { end(true); });
    }

    // The name box takes a cell or range address (C4, A1:B3): Enter selects it. Names of named
    // ranges are chosen through the component's own name box handling; any other text names the
    // current selection (the component checks the name and the range).
    function attachNameBox(s) {
        var box = s.element.querySelector('.e-formula-bar-panel input.e-combobox');
        if (!box) { return; }
        box.addEventListener('keydown', function (e) {
            if (e.key !== 'Enter') { return; }
            var text = box.value.trim();
            var m = /^\$?([A-Z]{1,3})\$?(\d+)(?::\$?([A-Z]{1,3})\$?(\d+))?$/i.exec(text);
            if (!m) {
                var names = Array.prototype.map.call(box.list ? box.list.options : [], function (o) { return o.value.toLowerCase(); });
                if (text && names.indexOf(text.toLowerCase()) < 0) {
                    s.dotnetRef.invokeMethodAsync('CreateNamedRange', text, s.range || s.active, 'Workbook');
                }
                return;
            }
            var size = sheetSize(s);
            var from = parse(m[1] + m[2]), to = m[3] ? parse(m[3] + m[4]) : from;
            if (from.row > size.rows || to.row > size.rows || from.col > size.cols || to.col > size.cols) { return; }
            var first = address(from.row, from.col), last = address(to.row, to.col);
            // The box shows the active cell, as after any other selection.
            box.value = first;
            selectCells(s, first, last);
            reveal(s, first);
            s.element.focus({ preventScroll: true });
        });
    }

    function attachSheetEvents(s) {
        var root = s.element;
        var panel = root.querySelector('.e-main-panel');
        if (panel) {
            var pending = false;
            panel.addEventListener('scroll', function () {
                if (pending) { return; }
                pending = true;
                requestAnimationFrame(function () {
                    pending = false;
                    var header = root.querySelector('.e-column-header');
                    var rowHeader = root.querySelector('.e-row-header');
                    if (header) { header.scrollLeft = panel.scrollLeft; }
                    if (rowHeader) { rowHeader.style.left = panel.scrollLeft + 'px'; }
                    onVerticalScroll(s, panel);
                });
            });
        }
        root.addEventListener('mousedown', function (e) {
            var td = e.target.closest && e.target.closest('.e-sheet-content td.e-cell[data-uid]');
            if (!td || e.button !== 0) { return; }
            var target = td.getAttribute('data-uid');
            e.preventDefault();
            if (editing(s)) {
                // A click on another cell ends the edit as Enter does, then selects that cell.
                s.pendingSelect = target;
                editorOf(s).dispatchEvent(new KeyboardEvent('keydown', { key: 'Enter', code: 'Enter', bubbles: true }));
                return;
            }
            selectCells(s, e.shiftKey && s.active ? s.active : target, target);
            root.focus();
        });
        // Enter and Tab end the edit in the component; they must not also go into the editor text.
        var editor = editorOf(s);
        if (editor) {
            editor.addEventListener('keydown', function (e) {
                if ((e.key === 'Enter' && !e.altKey) || e.key === 'Tab') { e.preventDefault(); }
            });
        }
        root.addEventListener('keydown', function (e) {
            if (editing(s) || e.defaultPrevented) { return; }
            var tag = e.target.tagName;
            if (tag === 'INPUT' || tag === 'TEXTAREA' || tag === 'SELECT' || (e.target.isContentEditable)) { return; }
            if (!e.target.closest('.e-sheet-panel') && e.target !== root) { return; }
            var p = parse(s.active || 'A1');
            var size = sheetSize(s);
            var moves = { ArrowUp: [-1, 0], ArrowDown: [1, 0], ArrowLeft: [0, -1], ArrowRight: [0, 1], Enter: [1, 0], Tab: [0, 1] };
            var ctrl = e.ctrlKey || e.metaKey;
            if (moves[e.key] && e.shiftKey && e.key.indexOf('Arrow') === 0 && !ctrl && !e.altKey) {
                // Shift+arrow moves the far end of the selection; the active cell stays.
                e.preventDefault();
                var end = parse(selectionEnd(s)), m = moves[e.key];
                var to = address(clamp(end.row + m[0], size.rows), clamp(end.col + m[1], size.cols));
                selectCells(s, s.active, to);
                reveal(s, to);
            } else if (moves[e.key] && !ctrl && !e.altKey) {
                e.preventDefault();
                var d = moves[e.key];
                moveActive(s, address(clamp(p.row + (e.shiftKey && e.key === 'Enter' ? -1 : d[0]), size.rows), clamp(p.col + (e.shiftKey && e.key === 'Tab' ? -1 : d[1]), size.cols)));
            } else if (ctrl && !e.altKey && e.key.toLowerCase() === 'a') {
                // The whole sheet (the component clears the used range of a select-all).
                e.preventDefault();
                selectCells(s, 'A1', address(size.rows, size.cols));
            } else if (ctrl && (e.key === 'Home' || e.key === 'End')) {
                // Ctrl+Home goes to A1, Ctrl+End to the last cell of the used range.
                e.preventDefault();
                var o = s.options || {};
                moveActive(s, e.key === 'Home' ? 'A1' : address(Math.max(1, o.usedRangeLastRow || 1), Math.max(1, o.usedRangeLastColumn || 1)));
            } else if ((e.key === 'PageDown' || e.key === 'PageUp') && !ctrl && !e.altKey) {
                // A page of rows (those the panel shows) down or up, the panel scrolled with it.
                e.preventDefault();
                var panel = root.querySelector('.e-main-panel');
                var rows = Math.max(1, Math.floor((panel ? panel.clientHeight : 400) / rowHeight(s)) - 1);
                var step = e.key === 'PageDown' ? rows : -rows;
                if (panel) { panel.scrollTop = Math.max(0, panel.scrollTop + step * rowHeight(s)); }
                moveActive(s, address(clamp(p.row + step, size.rows), p.col));
            } else if ((e.key === 'Delete' || e.key === 'Backspace') && !ctrl && !e.altKey) {
                // Clears the contents of the selected cells (the component's clear, undoable).
                e.preventDefault();
                if (s.options && s.options.allowEditing === false) { return; }
                s.clearing = true;
                s.dotnetRef.invokeMethodAsync('ClearRangeSelection', s.range || s.active);
            } else if (e.key === 'F2') {
                // The component opens the editor from a cell's double click (with its formula).
                e.preventDefault();
                var active = cell(root, s.active);
                if (active) { active.dispatchEvent(new MouseEvent('dblclick', { bubbles: true })); }
            } else if (e.key.length === 1 && !e.ctrlKey && !e.metaKey && !e.altKey) {
                e.preventDefault();
                openEditor(s, s.active, e.key);
            }
        });
    }

    window.sfBlazor.Spreadsheet = {
        initialize: function (dataId, element, options, dotnetRef) {
            if (!element) { return; }
            var state = { element: element, dotnetRef: dotnetRef, options: options, files: {}, dataId: dataId, active: 'A1' };
            instances[dataId] = state;
            addStyles('e-spreadsheet-standin-style', CSS);
            attachSheetEvents(state);
            attachFormulaBar(state);
            attachNameBox(state);
            dotnetRef.invokeMethodAsync('SetHeightAndWidth', sizeArgs(element));
            var input = element.querySelector('#e-spreadsheet-open');
            if (input) {
                input.addEventListener('change', function () {
                    var file = input.files && input.files[0];
                    if (!file) { return; }
                    file.arrayBuffer().then(function (buffer) {
                        var bytes = new Uint8Array(buffer);
                        var id = 'file' + Date.now();
                        var chunks = [];
                        for (var i = 0; i < bytes.length; i += CHUNK) { chunks.push(bytes.subarray(i, i + CHUNK)); }
                        state.files[id] = chunks;
                        input.value = '';
                        dotnetRef.invokeMethodAsync('LoadDocumentFromClientSide', { id: id, byteSize: bytes.length, length: chunks.length }, file.name);
                    });
                });
            }
            element.addEventListener('keydown', function (e) {
                var key = e.key.toLowerCase();
                if ((e.ctrlKey || e.metaKey) && (key === 'z' || key === 'y')) {
                    e.preventDefault();
                    dotnetRef.invokeMethodAsync('KeyActionHandler', key, true);
                }
                var fontStyles = { b: 'Bold', i: 'Italic', u: 'Underline', 5: 'Strikethrough' };
                var typing = e.target.tagName === 'INPUT' || e.target.tagName === 'TEXTAREA';
                if ((e.ctrlKey || e.metaKey) && fontStyles[key] && !editing(state) && !typing) {
                    e.preventDefault();
                    dotnetRef.invokeMethodAsync('UpdateFontStyle', fontStyles[key]);
                }
            });
        },
        destroy: function (dataId) { delete instances[dataId]; },
        updateOptions: function (dataId, options) { var s = get(dataId); if (s) { s.options = options; } },
        updateWorkbookOptions: noop,
        contentReady: function (dataId, options) { var s = get(dataId); if (s && options) { s.options = options; } },
        onDataLoadComplete: noop,
        updateSheetPanelSize: function (dataId) {
            var s = get(dataId);
            if (s) { s.dotnetRef.invokeMethodAsync('SetHeightAndWidth', sizeArgs(s.element)); }
        },
        // After an edit ends (Enter, Tab, arrows) the component names the next active cell here:
        // the editor closes and the selection moves to that cell.
        focus: function (dataId, element, activeCell, sheet, isArrowKey, isEditEnd) {
            var s = get(dataId);
            if (s && isEditEnd && activeCell) {
                window.sfBlazor.Spreadsheet.exitEditMode(dataId, editorOf(s));
                var clicked = s.pendingSelect;
                activeCell = clicked || activeCell;
                s.pendingSelect = null;
                if (activeCell !== s.active && !clicked && inSelection(s, activeCell)) {
                    // Enter/Tab inside a selected range move the active cell within it.
                    s.active = activeCell;
                    markSelection(dataId, s.range, activeCell);
                    s.dotnetRef.invokeMethodAsync('SheetKeyDown', activeCell, s.range, '', '');
                } else if (activeCell !== s.active) {
                    selectCells(s, activeCell, activeCell);
                }
            }
            if (typeof element === 'string') { element = null; }
            var target = element || (s && cell(s.element, activeCell)) || (s && s.element);
            if (target && target.focus) { target.focus(); }
        },
        focusActiveCellInSheet: function (dataId, activeCell) { window.sfBlazor.Spreadsheet.focus(dataId, null, activeCell); },
        finalizeActiveElement: noop,
        initSelection: function (dataId, range, sheetIndex, activeCell) { markSelection(dataId, range, activeCell); },
        selectRange: function (dataId, options, range, activeCell) { markSelection(dataId, range, activeCell); },
        showSelectionElements: function (dataId, options) {
            var sheet = options && (options.currentSheet || options.CurrentSheet);
            if (sheet) { markSelection(dataId, sheet.selectedRange || sheet.SelectedRange, sheet.activeCell || sheet.ActiveCell); }
        },
        hideSelectionElements: function (dataId) { markSelection(dataId, ''); },
        setActiveCell: function (dataId, address) { markSelection(dataId, address, address); },
        highlightHeaders: noop,
        clearCopyIndicator: noop,
        // Opens the editor over the active cell: on a double click (isEdit, with the cell's formula
        // or value) and when a formula is put in from the suggestions or the Insert Function dialog.
        // Otherwise it only moves an open editor over the active cell.
        refreshEditor: function (dataId, editorId, cellRef, isEdit, activeCell, hasFormula, formula, insert, displayText) {
            var s = get(dataId);
            if (!s) { return; }
            if (isEdit || (hasFormula && typeof formula === 'string')) {
                var text = hasFormula && formula != null ? formula : (displayText != null ? displayText : null);
                openEditor(s, String(activeCell || s.active).split(':')[0], text);
            } else if (editing(s)) {
                placeEditor(s, editorOf(s), cell(s.element, activeCell || s.active));
            }
        },
        selectAllAndFocusEditor: function (dataId, editor) { if (editor && editor.focus) { editor.focus(); } },
        getEditedValue: function (dataId, editor) { return [editor ? editor.innerText.replace(/\n$/, '') : '']; },
        exitEditMode: function (dataId, editor) {
            if (editor) { editor.textContent = ''; editor.style.display = 'none'; }
            var s = get(dataId);
            var input = s && formulaInput(s);
            if (input && s.barText != null && document.activeElement !== input) { input.value = s.barText; }
            if (s) { s.barText = null; }
        },
        isFormulaNotComplete: function () { return false; },
        getFormulaPosition: function (dataId) {
            var s = get(dataId);
            var editor = s && s.element.querySelector('.e-spreadsheet-edit');
            var box = editor ? editor.getBoundingClientRect() : { bottom: 0, left: 0 };
            return [box.bottom, box.left];
        },
        getActiveCellPosition: function (dataId, address) {
            var s = get(dataId);
            var td = s && cell(s.element, address);
            var box = td ? td.getBoundingClientRect() : { left: 0, bottom: 0 };
            return [box.left, box.bottom];
        },
        positionFormulaSuggestions: noop,
        insertFunctionSelection: noop,
        setDateTimeInputText: function (element, text) { if (element) { element.value = text; } },
        refreshTrackHeight: noop,
        updateScroller: noop,
        scrollbarUpdation: noop,
        scrollToCell: function (dataId, address) {
            var s = get(dataId);
            var td = s && cell(s.element, address);
            if (td && td.scrollIntoView) { td.scrollIntoView({ block: 'nearest', inline: 'nearest' }); }
        },
        updateHiddenRows: noop,
        updateRowHeights: noop,
        // After the content is refreshed by an action (a clear, a format): the new options, and
        // the formula bar shows the active cell's content again after the selection was cleared.
        resizeActiveCellHeight: function (dataId, rowHeights, range, options) {
            var s = get(dataId);
            if (!s) { return; }
            if (options) { s.options = options; }
            if (s.clearing) {
                s.clearing = false;
                s.dotnetRef.invokeMethodAsync('SheetKeyDown', s.active, s.range || s.active, '', '');
            }
        },
        preventResizeAction: noop,
        toggleFormulaBar: noop,
        storeUnlockedRanges: noop,
        searchClear: noop,
        applyFilter: noop,
        filterPopupRender: noop,
        focusFilterCheckBox: noop,
        focusExcelInput: function (dataId, element) { if (element && element.focus) { element.focus(); } },
        focusHyperlinkDialog: noop,
        openWindow: function (url) { window.open(url, '_blank', 'noopener'); },
        // Clipboard: the component keeps the copied range; the system clipboard gets the text.
        clipboardActions: noop,
        updateClipboardValue: function (dataId, text) { if (navigator.clipboard && text) { navigator.clipboard.writeText(String(text)).catch(noop); } },
        clipboardImageActions: noop,
        clipboardChartActions: noop,
        // Pictures and charts: spreadsheet-overlays.js replaces these.
        imageInsert: noop,
        createImage: noop,
        removeImage: noop,
        updateImagePositions: noop,
        updateImageUndoRedo: noop,
        upgradeChartToOverlay: noop,
        removeChartSelection: noop,
        removeChartOverlay: noop,
        removeActiveOverlay: noop,
        removeSheetOverlays: noop,
        registerWebMcpTools: noop,
        openWorkbook: function (dataId) {
            var s = get(dataId);
            var input = s && s.element.querySelector('#e-spreadsheet-open');
            if (input) { input.click(); }
        },
        getBytes: function (dataId, id, index) {
            var s = get(dataId);
            var chunks = s && s.files[id];
            var chunk = chunks ? chunks[index] : null;
            if (chunks && index === chunks.length - 1) { delete s.files[id]; }
            return chunk;
        },
        exportSave: function (fileName, base64) {
            var link = document.createElement('a');
            link.href = 'data:application/octet-stream;base64,' + base64;
            link.download = fileName;
            document.body.appendChild(link);
            link.click();
            link.remove();
        }
    };

    // State and helpers the script's other pieces share.
    window.sfBlazor.SpreadsheetStandIn = {
        get: get, cell: cell, parse: parse, address: address, markSelection: markSelection, selectCells: selectCells,
        editing: editing, editorOf: editorOf, openEditor: openEditor, addStyles: addStyles
    };
})();

// The other pieces of the stand-in script, each adding its functions to sfBlazor.Spreadsheet.
await Promise.all(['grid', 'overlays', 'data', 'dialogs'].map(function (piece) {
    return import('./spreadsheet-' + piece + '.js');
}));
