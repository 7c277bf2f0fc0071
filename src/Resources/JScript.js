/// <summary>
/// 跳转页码校验：同一翻页条中文本框的页码须为 1 到 pageCount 之间的整数，否则提示并阻止回发
/// </summary>
function CheckPageNum(button, pageCount) {
    var box = document.getElementById(button.id.replace(/_img$/, '_tbNum'));
    var text = box.value.replace(/^\s+|\s+$/g, '');
    var num = parseInt(text, 10);
    if (!/^\d+$/.test(text) || num < 1 || num > parseInt(pageCount, 10)) {
        alert('请输入 1 到 ' + pageCount + ' 之间的页码');
        return false;
    }
    return true;
}
