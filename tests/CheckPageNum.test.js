// The go-to-page check of src/Resources/JScript.js, run as the browser runs it.
const test = require('node:test');
const assert = require('node:assert');
const fs = require('node:fs');
const path = require('node:path');
const vm = require('node:vm');

function check(typed, pageCount) {
    const alerts = [];
    const box = { value: typed };
    const context = {
        alert: (message) => alerts.push(message),
        document: { getElementById: (id) => (id === 'GridTable1_panelB_tbNum' ? box : null) },
    };
    vm.runInNewContext(fs.readFileSync(path.join(__dirname, '../src/Resources/JScript.js'), 'utf8'), context);
    return { passes: context.CheckPageNum({ id: 'GridTable1_panelB_img' }, pageCount), alerts };
}

test('CheckPageNum refuses what is not a page, with a message', () => {
    for (const typed of ['', '  ', 'abc', '3x', '0', '15', '-2']) {
        const r = check(typed, '14');
        assert.strictEqual(r.passes, false, typed);
        assert.strictEqual(r.alerts.length, 1, typed);
    }
});

test('CheckPageNum lets a page in range post back', () => {
    for (const typed of ['1', ' 12 ', '14']) {
        assert.deepStrictEqual(check(typed, '14'), { passes: true, alerts: [] });
    }
});
